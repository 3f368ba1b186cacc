/*
 * Delays the reveal of one egg. Initialize works out a delay from the egg's index and the speed
 * parameters for the chosen animation type, then hides both halves and the aura. Update shows them
 * and enables the Animator once Time.time reaches the deadline.
 */
using UnityEngine;
using UnityEngine.UI;

public class GachaEggAnimation : MonoBehaviour
{
    // 卵部分
    public Image leftImage;
    public Image rightImage;

    float waitTime;
    float intervalTime;
    bool isStart = false;
    

    public Sprite eggSp0_0;
    public Sprite eggSp0_1;

    public Sprite eggSp1_0;
    public Sprite eggSp1_1;

    public Sprite eggSp2_0;
    public Sprite eggSp2_1;


    // 輝きのアニメーション
    public GameObject auraObj;

    /// <param name="index">
    /// 卵をどの頻度で割れるか決めるインデックス
    /// 引数で渡される番目分の卵が15個あるとした場合、右から0~14になる
    /// </param>
    /// <param name="animationType"> アニメーションの種類、1:白から赤、2:白から白の輝き </param>
    /// <param name="rarity"> シモベの希少性 </param>
    public void Initialize(int index, int animationType = 1, int rarity = 0)
    {
        isStart = true;
        intervalTime = 0;
        waitTime = 0;
        if (animationType == 1)
        {
            // The delay is (interval + change) × index, raised to max × index when smaller. For
            // example, 0.1, 0.05 and 0.2 with index 3 give 0.45, which is raised to 0.6. Index 0
            // gives no delay, so the egg appears on the next Update.
            intervalTime = SystemSettings.Parameters.EGG_ANIMATION1_INTERVAL_SPEED * index + SystemSettings.Parameters.EGG_ANIMATION1_CHANGE_SPEED * index;
            if (intervalTime < SystemSettings.Parameters.EGG_ANIMATION1_MAX_SPEED * index)
            {
                intervalTime = SystemSettings.Parameters.EGG_ANIMATION1_MAX_SPEED * index;
            }
        }
        else
        {
            // Any type other than 1 uses the type-2 parameters.
            intervalTime = SystemSettings.Parameters.EGG_ANIMATION2_INTERVAL_SPEED * index + SystemSettings.Parameters.EGG_ANIMATION2_CHANGE_SPEED * index;
            if (intervalTime < SystemSettings.Parameters.EGG_ANIMATION2_MAX_SPEED * index)
            {
                intervalTime = SystemSettings.Parameters.EGG_ANIMATION2_MAX_SPEED * index;
            }
        }
        // Scaled game time, so the wait stretches or shrinks with timeScale.
        waitTime = Time.time + intervalTime;


        leftImage.gameObject.SetActive(false);
        rightImage.gameObject.SetActive(false);
        if (auraObj != null)
        {
            auraObj.SetActive(false);
        }

    }

    void Update()
    {
        // 卵が一定間隔で割れていく処理
        if (isStart)
        {
            if (waitTime <= Time.time)
            {
                leftImage.gameObject.SetActive(true);
                rightImage.gameObject.SetActive(true);
                if (auraObj != null)
                {
                    auraObj.SetActive(true);
                }
                // Needs an Animator on the same object. Clearing isStart makes the reveal happen
                // only once per Initialize.
                gameObject.GetComponent<Animator>().enabled = true;
                isStart = false;
            }
        }

    }

}
