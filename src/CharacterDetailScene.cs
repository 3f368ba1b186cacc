/*
 * Shows one character's image, name and equipped accessory slots, and opens the equip scene from
 * its button. Each asynchronous piece (the image and every accessory unit) increments a wait
 * counter before starting and decrements it in its callback. InitializedForAwake chooses the
 * counter: the first-show counter during PreInitialize, and the active-phase counter once Active
 * clears it. OnHidden forwards to the callback given to Show.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using NetLog;

public class CharacterDetailScene : BaseScene
{
    public static CharacterDetailScene Instance;

    [SerializeField]
    private Text CharacterName;

    [SerializeField]
    private TextureLoader AttachCharacter;

    [SerializeField]
    private Camera CameraForParticle;

    [SerializeField]
    private SGButtonEx AccessoryButton;

    [SerializeField]
    private AccessoryUnit[] AccessoryUnits;

    public delegate void OnHiddenShimboeDetailScene();

    private CharacterData MyCharacterData;
    private OnHiddenShimboeDetailScene OnHiddenCharacterDetailSceneDelegate;
    /// <summary>
    /// True during the first build and false once Active has run. Every increment and its matching
    /// decrement consult this flag, so it must not change while loads are pending.
    /// </summary>
    private bool InitializedForAwake = false;
    
    public void Awake()
    {
        Instance = this;
    }

    override public void Initialize()
    {
    }

    public static new void Show(CharacterData iCharacterData, OnHiddenShimboeDetailScene iOnHiddenCharacterDetailScene = null, bool iIsDeleteAllScene = false)
    {
        string scene_name = "CharacterDetailScene";
        Log.d("CharacterDetailScene.Show...", iCharacterData);

        GameObject widget = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/UI/Scene/" + scene_name));
        CharacterDetailScene obj = widget.GetComponent<CharacterDetailScene>();
        obj.MyCharacterData = iCharacterData;
        obj.OnHiddenCharacterDetailSceneDelegate = iOnHiddenCharacterDetailScene;

        widget.GetComponent<BaseScene>().BaseShow(scene_name, iIsDeleteAllScene);
    }

    override public void PreInitialize()
    {
        Log.d(SceneName + ".PreInitialize");

        // Counts the character image; RedrawAccessoryUnits adds one more per accessory unit.
        IncWaitInitializeCount();

        InitializedForAwake = true;

        Log.d("CharacterDetailScene.PreInitialize...", MyCharacterData);
        // The image URL depends on the player's dressCode as well as the character id.
        string url = URLs.GetCharacterSPURL(UserFreeData.freeData.dressCode, MyCharacterData.charId);
        AttachCharacter.LoadImage(url, OnLoaded);

        CharacterName.text = SystemSettings.Words.CHARACTER_NAME[MyCharacterData.charId];

        // The particle camera is disabled and re-enabled here and again in Active, so both entry
        // paths do the same.
        CameraForParticle.enabled = false;
        CameraForParticle.enabled = true;

        RedrawAccessoryUnits();
    }

    /// <summary>
    /// For each slot index i, looks up the accessory instance equipped on this character at that
    /// slot and initializes that slot's unit with it. Each unit adds one pending count first, so
    /// three slots plus the image make four pending during the first build.
    /// </summary>
    private void RedrawAccessoryUnits()
    {
        for (int i = 0; i < AccessoryUnits.Length; ++i)
        {
            if (InitializedForAwake)
            {
                IncWaitInitializeCount();
            }
            else
            {
                IncWaitInitializeCountForActive();
            }

            long accessoryInsId = MyStatus.status.GetAccessoryInstanceIdByCharacterIdAndPosIndex(MyCharacterData.charId, i);
            UserAccessoryData.UserAccessory userAccessory = UserAccessoryData.Instance.GetUserAccessoryByInstanceId(accessoryInsId);
            AccessoryUnits[i].InitializeForEquipCharacter(i, userAccessory, null, null, OnInitializedAccessoryUnit);
        }
    }

    private void OnInitializedAccessoryUnit()
    {
        if (InitializedForAwake)
        {
            DecWaitInitializeCount();
        }
        else
        {
            DecWaitInitializeCountForActive();
        }
    }

    override public void OnHidden()
    {
        if (OnHiddenCharacterDetailSceneDelegate != null)
        {
            OnHiddenCharacterDetailSceneDelegate();
        }
    }

    private void OnLoaded(bool success, UnityEngine.Object obj)
    {
        if (InitializedForAwake)
        {
            DecWaitInitializeCount();
        }
        else
        {
            DecWaitInitializeCountForActive();
        }
    }

    override public void Active()
    {
        CameraForParticle.enabled = false;
        CameraForParticle.enabled = true;
        // Switching to the active-phase counter before redrawing keeps the new increments and
        // their decrements on the same counter.
        InitializedForAwake = false;
        RedrawAccessoryUnits();
    }

    public void OnPressEquipButton()
    {
        AccessoryEquipScene.Show(AccessoryMaster.CharacterType.Character,
                                 MyCharacterData.charId);
    }
}
