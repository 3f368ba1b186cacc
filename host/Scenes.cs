// The scene table that the missing scene files held: each scene's root objects and the components on them.
// The engine stand-in fills their serialized fields with blank placeholders; no scene file, prefab or art
// is written.
using System;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Register is the only entry point. It first tells Engine, by component type and field name, the
/// array sizes, list item prefabs, extra prefab parts and animation events of the game's
/// components. It then registers a builder for each of four Loader scene ids. BuildLoader, the
/// builder for the Loader scene, creates a Loader object with a jsonLoader child, one object per
/// type in LoaderSingletons, and one GameManager object carrying every GameManagers type. It also
/// puts the GameScreenSingletons under the Loader's GameUICanvas. The three type tables are read
/// only by BuildLoader, so adding a type to one of them is enough to have its object built with the
/// Loader scene.
/// </summary>
public static class Scenes
{
	/// <summary>The singletons that live under the Loader root, so they survive every LoadLevel.</summary>
	static readonly Type[] LoaderSingletons =
	{
		typeof(SoundManager),
		typeof(FadeManager),
		typeof(HeaderAndFooter),
		typeof(DialogManager),
		typeof(Scenario),
		typeof(APIDisabler),
		typeof(Disabler),
		typeof(InputCanvas),
		typeof(UFOTransition),
		typeof(PurchaseIAB),
		typeof(BGMManager),
		typeof(EnergyManager),
		typeof(MissionManager),
		typeof(SpriteResourceManager),
		typeof(VoiceManager),
		typeof(ItemInfoUnit),
		typeof(DialogFireworks),
		typeof(CameraForWorldPosition),
	};

	/// <summary>GameManager and the managers of the battle, under the Loader root too.</summary>
	static readonly Type[] GameManagers =
	{
		typeof(GameManager),
		typeof(ArrowManager),
		typeof(AttackManager),
		typeof(ColorBlockManager),
		typeof(FeverManager),
		typeof(GotChestManager),
		typeof(GotFeverManager),
		typeof(GotHealManager),
		typeof(LaserManager),
		typeof(LayerObjectManager),
		typeof(MagicManager),
		typeof(NumberSpriteComboManager),
		typeof(NumberSpriteDamageAndHealManager),
		typeof(ParticleManager),
		typeof(ShimobeManager),
		typeof(SubLayerObjectManager),
		typeof(WaveManager),
		typeof(ResultScreen),
	};

	/// <summary>The battle screen's own singletons (GameScreen/...), each on its own object under the battle UI.</summary>
	static readonly Type[] GameScreenSingletons =
	{
		typeof(GameUI),
		typeof(GameFooter),
		typeof(GameStage),
		typeof(BGandWall),
		typeof(BuffIcons),
		typeof(UFOAndIxsavel),
		typeof(DarkEffectBase),
		typeof(ShimobeBalloon),
		typeof(EnemyInfoBalloon),
		typeof(GameClearAnimation),
		typeof(FeverCountDown),
		typeof(BossBalloonManager),
		typeof(WarningAnimation),
		typeof(SplitSplitter),
		typeof(SPEffect),
		typeof(GameHelp),
		typeof(DamageRankingWaveResult),
		typeof(MyHP),
	};

	/// <summary>
	/// Every call before the four RegisterScene calls is keyed by a component type plus a field or
	/// prefab name given as a string. The compiler does not check those strings against the real
	/// fields, so renaming a field in a component needs the same change here.
	/// </summary>
	public static void Register()
	{
		// The number passed is the length registered for that array field. Footer gets 6 buttons,
		// and MainScene gets 4 character units and 4 minion units.
		Engine.SetArrayLength(typeof(Footer), "FooterButtons", 6);
		Engine.SetArrayLength(typeof(MainScene), "CharacterUnits", 4);
		Engine.SetArrayLength(typeof(MainScene), "ShimobeUnits", 4);
		Engine.SetArrayLength(typeof(ResourceLoader), "TextureLoader", 4);
		// The minion screens: list rows and their cells, sort buttons, evolution slots, the deck's two lists.
		Engine.AddFieldPart(typeof(ShimobeListScene), "itemBase", typeof(ShimobeLineUnit));
		// Every list row type here registers 5 cells: ShimobeLineUnit, ShimobeLineUnitForDeck, the
		// three AccessoryLineUnit kinds and ItemLineUnit.
		Engine.SetArrayLength(typeof(ShimobeLineUnit), "ShimobeUnits", 5);
		// The deck frame of a minion icon is in the deck screen's prefabs only (ShimobeUnit's own comment).
		Engine.HoldOnlyUnder(typeof(DeckScene), typeof(ShimobeUnit), "SelectedFrame");
		Engine.SetArrayLength(typeof(ShimobeSortDialog), "FilterTypeButtons", 7);
		Engine.SetArrayLength(typeof(ShimobeSortDialog), "ShowTypeButtons", 2);
		Engine.SetArrayLength(typeof(ShimobeSortDialog), "SortTypeButtons", 6);
		Engine.SetArrayLength(typeof(ShimobeSortDialog), "SortOrderButtons", 2);
		Engine.SetArrayLength(typeof(ShimobeDetailScene), "RebirthImages", 3);
		Engine.SetArrayLength(typeof(ShimobeDetailScene), "RebirthArrows", 2);
		Engine.SetArrayLength(typeof(ShimobeDetailScene), "RebirthFrames", 3);
		Engine.SetArrayLength(typeof(ShimobeDetailScene), "AccessoryUnits", 3);	// a minion's most slots (SHIMOBE_ACCESSORY_COUNT)
		Engine.SetArrayLength(typeof(ShimobeDetailDialog), "RebirthImages", 3);
		Engine.SetArrayLength(typeof(ShimobeDetailDialog), "RebirthArrows", 2);
		Engine.SetArrayLength(typeof(ShimobeDetailDialog), "RebirthFrames", 3);
		Engine.SetArrayLength(typeof(DappiInfoScene), "ShimobeLabelUnits", 3);
		Engine.SetArrayLength(typeof(DappiInfoScene), "DappiInfoUnits", 2);
		Engine.SetArrayLength(typeof(DappiInfoUnit), "DappiItemUnits", 3);
		// The slash path reaches the itemBase of the list held in DeckScene's
		// infiniteScrollForDeck. DeckScene has a second list, infiniteScrollForShimobeList, with
		// its own itemBase, so the plain name "itemBase" would not say which one.
		Engine.AddFieldPart(typeof(DeckScene), "infiniteScrollForDeck/itemBase", typeof(DeckUnit));
		Engine.SetArrayLength(typeof(DeckUnit), "ShimobeDeckUnits", 4);
		Engine.AddFieldPart(typeof(DeckScene), "infiniteScrollForShimobeList/itemBase", typeof(ShimobeLineUnitForDeck));
		Engine.SetArrayLength(typeof(ShimobeLineUnitForDeck), "ShimobeUnits", 5);
		Engine.SetArrayLength(typeof(PlusUnits), "units", 3);
		// The energy shop's rows (its list's item prefab).
		Engine.AddFieldPart(typeof(EnergyShopScene), "itemBase", typeof(EnergyShopUnit));
		// Unlike AddFieldPart, which attaches through a field of a component type, AddPrefabPart
		// names its prefab by a string, here DungeonMenuScene, which has to match that prefab's
		// name exactly.
		Engine.AddPrefabPart("DungeonMenuScene", typeof(EventInfoBalloons));
		Engine.SetArrayLength(typeof(EventInfoBalloons), "Balloons", 3);
		Engine.SetArrayLength(typeof(EventInfoBalloons), "AttachImages", 3);
		Engine.SetArrayLength(typeof(OmikujiScene), "Treasures", 4);
		// The sprite sheets of the board (blocks by colour, chests, ailments, numbers ...): blank art.
		foreach (FieldInfo field in typeof(SpriteResourceManager).GetFields())
		{
			// Only true arrays match; a List or any other collection field is left alone.
			if (field.FieldType.IsArray)
			{
				Engine.SetArrayLength(typeof(SpriteResourceManager), field.Name, 16);
			}
		}
		// This sets Sprites explicitly, so it gets 16 whether or not the loop above reached it.
		Engine.SetArrayLength(typeof(SpriteResourceManager), "Sprites", 16);
		Engine.AddPrefabPart("MainScene", typeof(MainBanner));
		Engine.SetArrayLength(typeof(GachaUnit), "bottomButtons", 2);
		Engine.AddPrefabPart("GachaScene", typeof(GachaEffect));
		Engine.AddPrefabPart("GachaScene", typeof(GachaChestManager));
		// The item prefabs of the lists (InfiniteScroll.itemBase) and the cells of their rows.
		Engine.AddFieldPart(typeof(DailyBonusDialog), "itemBase", typeof(DailyBonusLineUnit));
		Engine.SetArrayLength(typeof(DailyBonusLineUnit), "item", 6);
		Engine.AddFieldPart(typeof(LimitedLoginBonusDialog), "itemBase", typeof(LimitedBonusUnit));
		Engine.SetArrayLength(typeof(LimitedBonusUnit), "item", 4);
		Engine.AddFieldPart(typeof(BeginnerBonusDialog), "itemBase", typeof(BeginnerBonusUnit));
		Engine.SetArrayLength(typeof(BeginnerBonusUnit), "item", 4);
		Engine.AddFieldPart(typeof(NewsScene), "itemBase", typeof(NewsUnit));
		// Accessories, item box and item exchange: their lists' rows and the accessory slots of the screens.
		Engine.AddFieldPart(typeof(AccessoryScene), "itemBase", typeof(AccessoryLineUnit));
		Engine.SetArrayLength(typeof(AccessoryLineUnit), "AccessoryUnits", 5);
		Engine.AddFieldPart(typeof(AccessoryReinforceScene), "itemBase", typeof(AccessoryLineUnitForReinforce));
		Engine.SetArrayLength(typeof(AccessoryLineUnitForReinforce), "AccessoryUnits", 5);
		Engine.SetArrayLength(typeof(AccessoryReinforceScene), "MaterialAccessories", 4);
		Engine.AddFieldPart(typeof(AccessoryEquipScene), "itemBase", typeof(AccessoryLineUnitForEquip));
		Engine.SetArrayLength(typeof(AccessoryLineUnitForEquip), "AccessoryUnits", 5);
		Engine.SetArrayLength(typeof(AccessoryEquipScene), "AccessoryUnits", 3);
		Engine.SetArrayLength(typeof(CharacterDetailScene), "AccessoryUnits", 3);
		Engine.SetArrayLength(typeof(ReinforceEffect), "Materials", 4);
		Engine.SetArrayLength(typeof(AccessorySortDialog), "FilterTypeButtons", 3);
		Engine.SetArrayLength(typeof(AccessorySortDialog), "SortTypeButtons", 6);
		Engine.SetArrayLength(typeof(AccessorySortDialog), "SortOrderButtons", 2);
		Engine.SetArrayLength(typeof(AccessoryBoxExtensionDialog), "ExtensionButtonIcons", 2);
		Engine.SetArrayLength(typeof(AccessoryBoxExtensionDialog), "ExtensionButtonTexts", 2);
		Engine.SetArrayLength(typeof(AccessoryBoxExtensionDialog), "ExtensionInfos", 2);
		Engine.SetArrayLength(typeof(AccessoryDetailScene), "MatchShimobeTypeSprites", 8);
		Engine.SetArrayLength(typeof(AccessoryDetailScene), "MatchCharacterSprites", 8);
		Engine.SetArrayLength(typeof(AccessoryEquipScene), "MatchCharacterSprites", 8);
		Engine.AddFieldPart(typeof(ItemListScene), "itemBase", typeof(ItemLineUnit));
		Engine.SetArrayLength(typeof(ItemLineUnit), "itemUnits", 5);
		Engine.AddFieldPart(typeof(ItemExchangeScene), "itemBase", typeof(ItemExchangeUnit));
		Engine.AddFieldPart(typeof(ItemExchangeShimobeInfoScene), "itemBase", typeof(ItemExchangeUnit));
		Engine.AddFieldPart(typeof(MissionScene), "itemBase", typeof(MissionUnit));
		// MissionScene holds two lists: its plain itemBase takes MissionUnit rows, and the one
		// under infiniteScrollForMissionGroups takes MissionGroupUnit rows.
		Engine.AddFieldPart(typeof(MissionScene), "infiniteScrollForMissionGroups/itemBase", typeof(MissionGroupUnit));
		Engine.SetArrayLength(typeof(MissionScene), "badges", 3);
		Engine.SetArrayLength(typeof(MissionUnit), "LimitIcons", 5);
		Engine.SetArrayLength(typeof(LimitIcon), "TargetObjects", 5);
		Engine.AddFieldPart(typeof(MissionRankRewardScene), "itemBase", typeof(MissionRankRewardUnit));
		Engine.SetArrayLength(typeof(MissionRankRewardUnit), "Items", 5);
		Engine.SetArrayLength(typeof(RankingEventUnit), "RPBoostButtons", 2);
		Engine.AddFieldPart(typeof(EventRankingScene), "itemBase", typeof(EventRankingUnit));
		Engine.AddFieldPart(typeof(RankingRewardScene), "itemBase", typeof(RankingRewardUnit));
		Engine.SetArrayLength(typeof(RankingRewardUnit), "Items", 3);
		Engine.AddFieldPart(typeof(PointRewardScene), "itemBase", typeof(PointRewardUnit));
		Engine.AddFieldPart(typeof(PointRewardDialog), "itemBase", typeof(PointRewardUnit));
		Engine.SetArrayLength(typeof(PointRewardUnit), "Items", 5);
		Engine.SetArrayLength(typeof(PointRewardUnit), "Lights", 5);
		Engine.SetArrayLength(typeof(PointRewardUnit), "Gets", 5);
		Engine.AddFieldPart(typeof(FriendScene), "itemBase", typeof(FriendUnit));
		Engine.SetArrayLength(typeof(Tab), "TabItems", 4);
		Engine.AddFieldPart(typeof(MessageScene), "itemBase", typeof(MessageUnit));
		// ImageSwitcher sits on more than one object; HoldPortraits alone reads two of them, under
		// Character and Shadow. AttackPtnBalloon is marked the same way.
		Engine.SetNotSingleton(typeof(ImageSwitcher));
		Engine.SetNotSingleton(typeof(AttackPtnBalloon));
		// The battle screen: a minion icon per deck slot, the heroines on the UFO, buff icons, the result pages.
		Engine.SetArrayLength(typeof(ShimobeManager), "ShimobeIcons", 4);
		Engine.SetArrayLength(typeof(UFOAndIxsavel), "CharactersGameObjects", 4);
		Engine.SetArrayLength(typeof(UFOAndIxsavel), "Characters", 4);
		Engine.SetArrayLength(typeof(BuffIcons), "Buffs", 9);
		Engine.SetArrayLength(typeof(SPEffect), "BaseSprites", 5);
		Engine.SetArrayLength(typeof(ResultScreen), "ResultShimobeUnits", 5);
		Engine.SetArrayLength(typeof(ResultScreen), "ResultPages", 3);
		Engine.SetArrayLength(typeof(ResultScreen), "ClearPointBaseImages", 2);
		Engine.SetArrayLength(typeof(ResultChestUnit), "TreasureImages", 3);
		Engine.SetArrayLength(typeof(AttackPtnBalloon), "AttackPtnSprites", 64);
		Engine.SetArrayLength(typeof(ShimobeIcon), "SickEffects", 6);
		// The arguments are the component type, a clip name and the name of the method to call. A
		// fourth argument, where given, names the field that holds the animator; GameFooter's two
		// calls give none. Method strings must spell the component's methods exactly as they
		// stand, OnEndRertyAnimation included.
		Engine.AddAnimationEvent(typeof(GameFooter), "Show", "OnShownAnimation");
		Engine.AddAnimationEvent(typeof(GameFooter), "Hide", "OnHiddenAnimation");
		Engine.AddAnimationEvent(typeof(UFOAndIxsavel), "Show", "OnShown", "MyAnimator");
		Engine.AddAnimationEvent(typeof(UFOAndIxsavel), "WaveNormalShow", "OnShownWave", "MyAnimator");
		Engine.AddAnimationEvent(typeof(UFOAndIxsavel), "WaveNormalHide", "OnHiddenWave", "MyAnimator");
		Engine.AddAnimationEvent(typeof(UFOAndIxsavel), "Retry", "OnEndRertyAnimation", "MyAnimator");
		Engine.AddAnimationEvent(typeof(WarningAnimation), "Warning", "OnEndAnimation", "WarningAnimator");
		Engine.AddAnimationEvent(typeof(NormalAnimation), "Show", "OnStopAnimation", "YouWin");
		Engine.AddAnimationEvent(typeof(NormalAnimation), "", "OnStopAnimation", "YouLose");
		Engine.AddFieldPart(typeof(DungeonMenuAreaSelectorScene), "itemBase", typeof(AreaUnit));
		Engine.AddFieldPart(typeof(DungeonMenuDungeonSelectorScene), "itemBase", typeof(DungeonUnit));
		Engine.AddFieldPart(typeof(DungeonMenuDungeonSelectorEvent1Scene), "itemBase", typeof(DungeonUnit));
		Engine.AddFieldPart(typeof(DungeonMenuDungeonSelectorEvent2Scene), "itemBase", typeof(DungeonUnit));
		Engine.AddFieldPart(typeof(DungeonMenuDungeonSelectorEvent3Scene), "itemBase", typeof(DungeonUnit));
		Engine.AddFieldPart(typeof(DungeonMenuDungeonSelectorEvent3Scene), "infiniteScrollForDays/itemBase", typeof(DamageRankingDayUnit));
		Engine.AddFieldPart(typeof(SupporterScene), "itemBase", typeof(SupporterUnit));
		Engine.AddPrefabPart("DungeonConfirmScene", typeof(BoosterItems));
		Engine.AddFieldPart(typeof(DungeonConfirmScene), "itemBase", typeof(DeckUnit));
		Engine.AddFieldPart(typeof(DungeonMenuChallengeDungeonSelectorScene), "itemBase", typeof(ChallengeUnit));
		foreach (string layout in new[] { "V", "H" })	// the selector's vertical and horizontal (DUNGEON_INDEX) prefabs
		{
			// Both names, DungeonMenuChallengeDungeonSelectorSceneV and
			// DungeonMenuChallengeDungeonSelectorSceneH, map to the one scene type. Both layouts
			// therefore get ChallengeInfoUnit and ChallengeChestUnit, besides the ChallengeUnit
			// item prefab registered for that type above.
			Engine.MapPrefab("DungeonMenuChallengeDungeonSelectorScene" + layout, typeof(DungeonMenuChallengeDungeonSelectorScene));
			Engine.AddPrefabPart("DungeonMenuChallengeDungeonSelectorScene" + layout, typeof(ChallengeInfoUnit));
			Engine.AddPrefabPart("DungeonMenuChallengeDungeonSelectorScene" + layout, typeof(ChallengeChestUnit));
		}
		// The scene builders are registered only after every size and part above has been set. The
		// Loader scene gets the full BuildLoader; the other three each get a single placeholder
		// object carrying their one component.
		Engine.RegisterScene(Loader.SCENE_LOADER, BuildLoader);
		Engine.RegisterScene(Loader.SCENE_SPLASH, () => Engine.CreatePlaceholder("Splash", typeof(Splash)));
		// HoldPortraits is passed the built Title object and fills the portrait switchers inside
		// it.
		Engine.RegisterScene(Loader.SCENE_TITLE, () => Engine.CreatePlaceholder("Title", HoldPortraits, typeof(Title)));
		Engine.RegisterScene(Loader.SCENE_SCENEMANAGER, () => Engine.CreatePlaceholder("SceneManager", typeof(SceneManager)));
	}

	// The download screen's (ResourceLoader's) Character and Shadow switchers held one portrait per heroine that it
	// names (its NAMES): blank art.
	static void HoldPortraits(GameObject title)
	{
		// This takes the first ResourceLoader among title's children; the true argument includes
		// inactive ones. With no ResourceLoader, the [0] index throws.
		Transform loader = title.GetComponentsInChildren<ResourceLoader>(true)[0].transform;
		// Transform.Find with a plain name looks only at direct children. The ResourceLoader's
		// object must therefore have children named exactly Character and Shadow, each carrying an
		// ImageSwitcher, or this line throws.
		foreach (string switcher in new[] { "Character", "Shadow" })
		{
			// Each switcher's Sprites is replaced with a fresh array of four new Sprite objects,
			// not appended to.
			loader.Find(switcher).GetComponent<ImageSwitcher>().Sprites = new[] { new Sprite(), new Sprite(), new Sprite(), new Sprite() };
		}
	}

	static void BuildLoader()
	{
		// jsonLoader is created first so that the Loader's callback can store it in
		// Loader.jsonLoader. It is parented under the root only after the root exists.
		GameObject jsonLoader = Engine.CreatePlaceholder("jsonLoader", typeof(ServerConnector), typeof(JsonLoader));
		GameObject root = Engine.CreatePlaceholder("Loader", loader => loader.GetComponent<Loader>().jsonLoader = jsonLoader, typeof(Loader));
		jsonLoader.transform.SetParent(root.transform);
		foreach (Type type in LoaderSingletons)
		{
			// The returned object is parented right away, so every Loader singleton ends up a
			// direct child of the Loader root.
			Engine.CreatePlaceholder(type.Name, type).transform.SetParent(root.transform);
		}
		// The whole GameManagers array goes to one call, so all eighteen manager types share this
		// single object.
		GameObject gameManager = Engine.CreatePlaceholder("GameManager", GameManagers);
		gameManager.transform.SetParent(root.transform);
		// The battle UI is off until the battle (Loader.SwitchMainMode turns it on), so its parts wake then.
		GameObject gameUI = root.GetComponent<Loader>().GameUICanvas;
		gameUI.SetActive(false);
		// Each battle screen singleton is parented through the CreatePlaceholder callback rather
		// than after the call, unlike the Loader singletons above. Every one ends up a child of
		// the inactive gameUI.
		foreach (Type type in GameScreenSingletons)
		{
			Engine.CreatePlaceholder(type.Name, part => part.transform.SetParent(gameUI.transform), type);
		}
	}
}
