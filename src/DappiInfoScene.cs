/*
 * Shows the rebirth stages of one shimobe: one label unit per rebirth entry, and one info unit for
 * each step between consecutive entries. PreInitialize looks up the master data and reserves one
 * pending count per unit to be built. RedrawScene then reloads the user's data and initializes the
 * units, whose callbacks release those counts. Units beyond the needed number are hidden.
 */
using UnityEngine;
using UnityEngine.UI;
using NetLog;

public class DappiInfoScene : BaseScene
{
    public static DappiInfoScene Instance;

    [SerializeField]
    private ShimobeLabelUnit[] ShimobeLabelUnits;

    [SerializeField]
    private DappiInfoUnit[] DappiInfoUnits;

    private ShimobeData MyShimobeData;
    private bool IsSave;

    private ShimobeDetailScene.ShowType MyShowType;

    public void Awake()
    {
        Instance = this;
    }

    override public void Initialize()
    {
    }

    public static new void Show(ShimobeData iShimobeData, ShimobeDetailScene.ShowType iShowType, bool iIsDeleteAllScene = false, bool iIsSave = true)
    {
        string scene_name = "DappiInfoScene";
        GameObject widget = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/UI/Scene/" + scene_name));
        DappiInfoScene obj = widget.GetComponent<DappiInfoScene>();
        obj.MyShimobeData = iShimobeData;
        obj.IsSave = iIsSave;
        obj.MyShowType = iShowType;
        widget.GetComponent<BaseScene>().BaseShow(scene_name, iIsDeleteAllScene);
    }

    override public void PreInitialize()
    {
        Log.d(SceneName + ".PreInitialize");

        ShimobeMaster.ShimobeMasterData data = ShimobeMaster.GetShimobeDataById((int)MyShimobeData.shimobeId);
        // A master entry with shimobeId 0 stops setup before any wait count is taken.
        if(data.shimobeId == 0){
            return;
        }

        // These counts match the callbacks RedrawScene triggers. With 3 rebirth entries, that is 3
        // label units and 2 info units, so 5 pending in all.
        IncWaitInitializeCount(data.rebirth.Length);
        IncWaitInitializeCount(data.rebirth.Length - 1);
        RedrawScene();
    }

    public void RedrawScene()
    {
        // Reloads the user's data for the same id from MyStatus, replacing the object passed to
        // Show before the units are built.
        MyShimobeData = MyStatus.status.GetUserShimobeData((int)MyShimobeData.shimobeId);
        ShimobeMaster.ShimobeMasterData data = ShimobeMaster.GetShimobeDataById((int)MyShimobeData.shimobeId);
        if(data.shimobeId == 0){
            return;
        }

        for (int i = 0; i < data.rebirth.Length; ++i)
        {
            ShimobeLabelUnits[i].gameObject.SetActive(true);
            ShimobeData shimobeData = new ShimobeData();
            // Each unit gets a new ShimobeData initialized with the same id and the loop index i,
            // alongside the user's own data.
            shimobeData.Init((int)MyShimobeData.shimobeId, 0, 0, i, null);
            ShimobeLabelUnits[i].Initialize(i, MyShimobeData, shimobeData, OnInitializedShimobeLabelUnit);
        }
        for (int i = data.rebirth.Length; i < ShimobeLabelUnits.Length; ++i)
        {
            ShimobeLabelUnits[i].gameObject.SetActive(false);
        }

        for (int i = 0; i < data.rebirth.Length - 1; ++i)
        {
            ShimobeData shimobeData = new ShimobeData();
            shimobeData.Init((int)MyShimobeData.shimobeId, 0, 0, i, null);
            DappiInfoUnits[i].Initialize(shimobeData, MyShimobeData, MyShowType, OnInitializedDappiInfoUnit, IsSave);
        }
        // Info units are hidden from index rebirth.Length - 1 on, since there is one fewer of them
        // than labels.
        for (int i = data.rebirth.Length - 1; i < DappiInfoUnits.Length; ++i)
        {
            DappiInfoUnits[i].gameObject.SetActive(false);
        }
    }

    private void OnInitializedShimobeLabelUnit()
    {
        DecWaitInitializeCount();
    }

    private void OnInitializedDappiInfoUnit()
    {
        DecWaitInitializeCount();
    }

    override public void Active()
    {
    }
}
