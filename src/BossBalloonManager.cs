/*
 * Hands boss messages to a pool of BossBalloon instances. ShowBalloon gives the message to the
 * first balloon that is neither visible nor hiding. When every balloon is busy, or the array is
 * empty, the message is dropped and the callback is called at once so the caller's sequence
 * continues. SkipAll shortens the display time of every busy balloon.
 */
using UnityEngine;

public class BossBalloonManager : MonoBehaviour {
	
	public static BossBalloonManager Instance;

    [SerializeField]
    BossBalloon[] BossBalloons;

	// Use this for initialization
	void Start () {
		Instance = this;
	}

    public void InitializeGame()
    {
        for (int i = 0; i < BossBalloons.Length; ++i)
        {
            BossBalloons[i].InitializeGame();
        }
    }
	
	public void ShowBalloon( BossBalloon.BossBalloonType iBossBalloonType , string iMessage, Vector3 iPos, BossBalloon.OnShownBossBalloon iOnShownBossBalloon )
	{
        // IsSkip stays true only when no free balloon was found.
        bool IsSkip = true;
        for (int i = 0; i < BossBalloons.Length; ++i)
        {
            if (!BossBalloons[i].GetIsExistBalloon())
            {
                BossBalloons[i].ShowBalloon(iBossBalloonType, iMessage, iPos, iOnShownBossBalloon);
                IsSkip = false;
                break;
            }
        }

        // どのバルーンも表示できなかったらすぐに次に進む
        if (IsSkip)
        {
            if (iOnShownBossBalloon != null)
            {
                iOnShownBossBalloon();
            }
        }
	}

	public void SkipAll()
	{
        for (int i = 0; i < BossBalloons.Length; ++i)
        {
            if (BossBalloons[i].GetIsExistBalloon())
            {
                // A balloon that is already hiding just finishes its shrink. Skip only affects the
                // display timer.
                BossBalloons[i].Skip();
            }
        }
	}
}
