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

	public static void Register()
	{
		Engine.SetArrayLength(typeof(Footer), "FooterButtons", 6);
		Engine.SetArrayLength(typeof(MainScene), "CharacterUnits", 4);
		Engine.SetArrayLength(typeof(MainScene), "ShimobeUnits", 4);
		// The energy shop's rows (its list's item prefab).
		Engine.AddFieldPart(typeof(EnergyShopScene), "itemBase", typeof(EnergyShopUnit));
		Engine.AddPrefabPart("DungeonMenuScene", typeof(EventInfoBalloons));
		Engine.SetArrayLength(typeof(EventInfoBalloons), "Balloons", 3);
		Engine.SetArrayLength(typeof(EventInfoBalloons), "AttachImages", 3);
		Engine.SetArrayLength(typeof(OmikujiScene), "Treasures", 4);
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
		Engine.CreatePlaceholder("GameManager", GameManagers).transform.SetParent(root.transform);
	}
}
