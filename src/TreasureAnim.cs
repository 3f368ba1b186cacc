using UnityEngine;

public class TreasureAnim : MonoBehaviour
{
    [SerializeField]
    GameObject Treasure;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // Runs every frame, calling Play again while the rank is at or below the first chest lock
        // level.
        if (MyStatus.status.userRank <= OmikujiMaster.ChestMaster.chestData[0].lockLevel)
            Treasure.GetComponent<Animation>().Play();

        // Holding the down key replays the stock animation each frame.
        if (Input.GetKey("down"))
        {
            Treasure.GetComponent<Animation>().Play("TreasureStockAnimation");
        }
    }
}
