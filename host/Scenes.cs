// The scene table that the missing scene files held: each scene's root objects and the components on them.
// The engine stand-in fills their serialized fields with blank placeholders; no scene file, prefab or art
// is written.
using System;
using System.Reflection;
using UnityEngine;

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

	public static void Register()
	{
		Engine.SetArrayLength(typeof(Footer), "FooterButtons", 6);
		Engine.SetArrayLength(typeof(MainScene), "CharacterUnits", 4);
		Engine.SetArrayLength(typeof(MainScene), "ShimobeUnits", 4);
		// The sprite sheets of the board (blocks by colour, chests, ailments, numbers ...): blank art.
		foreach (FieldInfo field in typeof(SpriteResourceManager).GetFields())
		{
			if (field.FieldType.IsArray)
			{
				Engine.SetArrayLength(typeof(SpriteResourceManager), field.Name, 16);
			}
		}
		Engine.SetArrayLength(typeof(SpriteResourceManager), "Sprites", 16);
		Engine.AddPrefabPart("MainScene", typeof(MainBanner));
		// The item prefabs of the lists (InfiniteScroll.itemBase) and the cells of their rows.
		Engine.AddFieldPart(typeof(DailyBonusDialog), "itemBase", typeof(DailyBonusLineUnit));
		Engine.SetArrayLength(typeof(DailyBonusLineUnit), "item", 6);
		Engine.AddFieldPart(typeof(LimitedLoginBonusDialog), "itemBase", typeof(LimitedBonusUnit));
		Engine.SetArrayLength(typeof(LimitedBonusUnit), "item", 4);
		Engine.AddFieldPart(typeof(BeginnerBonusDialog), "itemBase", typeof(BeginnerBonusUnit));
		Engine.SetArrayLength(typeof(BeginnerBonusUnit), "item", 4);
		Engine.AddFieldPart(typeof(NewsScene), "itemBase", typeof(NewsUnit));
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
		Engine.SetArrayLength(typeof(AttackPtnBalloon), "AttackPtnSprites", 64);
		Engine.SetArrayLength(typeof(ShimobeIcon), "SickEffects", 6);
		Engine.SetArrayLength(typeof(ShimobeDetailDialog), "RebirthImages", 3);
		Engine.SetArrayLength(typeof(ShimobeDetailDialog), "RebirthArrows", 2);
		Engine.SetArrayLength(typeof(ShimobeDetailDialog), "RebirthFrames", 3);
		Engine.AddAnimationEvent(typeof(GameFooter), "Show", "OnShownAnimation");
		Engine.AddAnimationEvent(typeof(GameFooter), "Hide", "OnHiddenAnimation");
		Engine.AddAnimationEvent(typeof(UFOAndIxsavel), "Show", "OnShown", "MyAnimator");
		Engine.AddAnimationEvent(typeof(UFOAndIxsavel), "WaveNormalShow", "OnShownWave", "MyAnimator");
		Engine.AddAnimationEvent(typeof(UFOAndIxsavel), "WaveNormalHide", "OnHiddenWave", "MyAnimator");
		Engine.AddAnimationEvent(typeof(UFOAndIxsavel), "Retry", "OnEndRertyAnimation", "MyAnimator");
		Engine.AddAnimationEvent(typeof(NormalAnimation), "Show", "OnStopAnimation", "YouWin");
		Engine.AddAnimationEvent(typeof(NormalAnimation), "Show", "OnStopAnimation", "YouLose");
		Engine.AddPrefabPart("DungeonMenuScene", typeof(EventInfoBalloons));
		Engine.AddFieldPart(typeof(DungeonMenuAreaSelectorScene), "itemBase", typeof(AreaUnit));
		Engine.AddFieldPart(typeof(DungeonMenuDungeonSelectorScene), "itemBase", typeof(DungeonUnit));
		Engine.AddFieldPart(typeof(DungeonMenuDungeonSelectorEvent1Scene), "itemBase", typeof(DungeonUnit));
		Engine.AddFieldPart(typeof(DungeonMenuDungeonSelectorEvent2Scene), "itemBase", typeof(DungeonUnit));
		Engine.AddFieldPart(typeof(DungeonMenuDungeonSelectorEvent3Scene), "itemBase", typeof(DungeonUnit));
		Engine.AddFieldPart(typeof(SupporterScene), "itemBase", typeof(SupporterUnit));
		Engine.AddPrefabPart("DungeonConfirmScene", typeof(BoosterItems));
		Engine.AddFieldPart(typeof(DungeonMenuChallengeDungeonSelectorScene), "itemBase", typeof(ChallengeUnit));
		Engine.AddPrefabPart("DungeonMenuChallengeDungeonSelectorScene", typeof(ChallengeInfoUnit));
		Engine.AddPrefabPart("DungeonMenuChallengeDungeonSelectorScene", typeof(ChallengeChestUnit));
		Engine.RegisterScene(Loader.SCENE_LOADER, BuildLoader);
		Engine.RegisterScene(Loader.SCENE_SPLASH, () => Engine.CreatePlaceholder("Splash", typeof(Splash)));
		Engine.RegisterScene(Loader.SCENE_TITLE, () => Engine.CreatePlaceholder("Title", typeof(Title)));
		Engine.RegisterScene(Loader.SCENE_SCENEMANAGER, () => Engine.CreatePlaceholder("SceneManager", typeof(SceneManager)));
	}

	static void BuildLoader()
	{
		GameObject jsonLoader = Engine.CreatePlaceholder("jsonLoader", typeof(ServerConnector), typeof(JsonLoader));
		GameObject root = Engine.CreatePlaceholder("Loader", loader => loader.GetComponent<Loader>().jsonLoader = jsonLoader, typeof(Loader));
		jsonLoader.transform.SetParent(root.transform);
		foreach (Type type in LoaderSingletons)
		{
			Engine.CreatePlaceholder(type.Name, type).transform.SetParent(root.transform);
		}
		GameObject gameManager = Engine.CreatePlaceholder("GameManager", GameManagers);
		gameManager.transform.SetParent(root.transform);
		// The battle UI is off until the battle (Loader.SwitchMainMode turns it on), so its parts wake then.
		GameObject gameUI = root.GetComponent<Loader>().GameUICanvas;
		gameUI.SetActive(false);
		foreach (Type type in GameScreenSingletons)
		{
			Engine.CreatePlaceholder(type.Name, part => part.transform.SetParent(gameUI.transform), type);
		}
	}
}
