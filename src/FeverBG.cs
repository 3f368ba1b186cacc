/*
 * Builds the fever background star columns at wake. Under each of FeverStarsL and FeverStarsR it
 * creates 11 large stars at y 0 to -1000 and 10 small stars at y -50 to -950, so large and small
 * stars alternate every 50 units down each column. It then deactivates its own object.
 */
using UnityEngine;

public class FeverBG : MonoBehaviour
{
    //// Use this for initialization
    private void Awake()
    {
        Transform LeftStars = this.transform.FindChild("FeverStarsL");
        Transform RightStars = this.transform.FindChild("FeverStarsR");
        for (int starIndex = 0; starIndex < 11; starIndex++)
        {
            GameObject star = Instantiate(Resources.Load("Prefabs/Game/FeverStarLarge")) as GameObject;
            star.transform.SetParent(LeftStars);
            // Large stars sit every 100 units: index 3 is at -300.
            star.transform.localPosition = new Vector2(0, -100 * starIndex);
        }
        for (int starIndex = 0; starIndex < 10; starIndex++)
        {
            GameObject star = Instantiate(Resources.Load("Prefabs/Game/FeverStarSmall")) as GameObject;
            star.transform.SetParent(LeftStars);
            // Small stars are shifted by -50. Index 2 is at -250, between the large stars at -200
            // and -300.
            star.transform.localPosition = new Vector2(0, -50 + -100 * starIndex);
        }
        for (int starIndex = 0; starIndex < 11; starIndex++)
        {
            GameObject star = Instantiate(Resources.Load("Prefabs/Game/FeverStarLarge")) as GameObject;
            star.transform.SetParent(RightStars);
            star.transform.localPosition = new Vector2(0, -100 * starIndex);
        }
        for (int starIndex = 0; starIndex < 10; starIndex++)
        {
            GameObject star = Instantiate(Resources.Load("Prefabs/Game/FeverStarSmall")) as GameObject;
            star.transform.SetParent(RightStars);
            star.transform.localPosition = new Vector2(0, -50 + -100 * starIndex);
        }
        this.gameObject.SetActive(false);
    }
}
