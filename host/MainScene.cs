// The scene "MainScene" (the dungeon), built in code as the scene file would hold it, with the prefabs
// its scripts instantiate.
using System.Linq;
using Game.Data;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static class MainScene
    {
        public static void Build()
        {
            Common.SceneBasics();
            // Common.SceneBasics must already have made "Main Camera". GameObject.Find returns
            // null when no active object has that name, and AddComponent then throws.
            CameraManager cameraManager = GameObject.Find("Main Camera").AddComponent<CameraManager>();

            // The prefabs the data names come first: the effects of EffectData.
            foreach (string name in new[] { "EffectDefeat", "EffectSummon", "EffectLastBossDefeat", "EffectFire", "EffectIce", "EffectInk", "EffectDarkLight", "EffectPray", "EffectThunder" })
                Assets.Prefabs[name] = Animated(name, 0.5f);
            // This is loaded after the effect prefabs are registered, and it is handed to the
            // EffectManager only at the end of Build.
            EffectData effectData = Assets.Load<EffectData>("EffectData");

            // Here "Build" alone would name this method, so the Build class is written as
            // Host.Build throughout.
            GameMain game = Host.Build.Obj("GameMain", null).AddComponent<GameMain>();
            game.CameraManager = cameraManager;
            game.OpeningRollPrefab = FullScreen("OpeningRoll", "ぺこらの大冒険 Mini");
            game.LastFloorEventPrefab = FullScreen("LastFloorEvent", "51F");
            game.ClearPrefab = FullScreen("Clear", "GAME CLEAR");
            GameObject result = UnityPlayer.CreatePrefab("Result", typeof(RectTransform), typeof(ResultPanel));
            Host.Build.Text("ScoreText", result.transform);
            Host.Build.Text("ResultText", result.transform);
            game.ResultPrefab = result;
            game.StateData = Assets.Load<StateData>("StateData");
            game.ItemData = Assets.Load<ItemData>("ItemData");
            game.SkillData = Assets.Load<SkillData>("SkillData");
            game.EnemyData = Assets.Load<EnemyData>("EnemyData");
            game.TrapData = Assets.Load<TrapData>("TrapData");
            game.StatueData = Assets.Load<StatueData>("StatueData");
            game.SupportData = Assets.Load<SupportCharacterData>("SupportCharacterData");
            game.DungeonData = Assets.Load<DungeonData>("DungeonData");

            StatusPanel();

            // The grid starts with floor 1's wall and ground tiles, so DungeonData has to be
            // loaded above first.
            AutoTilemap autoTilemap = Host.Build.Grid(game.DungeonData.GetFloor(1).WallTile, game.DungeonData.GetFloor(1).GroundTile);

            // One pop-up prefab, living 1.2 s, is shared by the treasure box and the
            // EffectManager.
            GameObject itemPopUp = Animated("ItemPopUp", 1.2f, typeof(SpriteRenderer));
            GameObjectManager objects = Host.Build.Obj("GameObjectManager", null).AddComponent<GameObjectManager>();
            Stairs stairs = Piece<Stairs>(Stairs.DefaultSortingOrder).GetComponent<Stairs>();
            stairs.DescendingCircleSprite = new Sprite("MagicCircle");
            objects.StairsPrefab = stairs.gameObject;
            Switch sw = Piece<Switch>(Switch.DefaultSortingOrder).GetComponent<Switch>();
            sw.OnSwitchSprite = new Sprite("SwitchOn");
            sw.OffSwitchSprite = new Sprite("SwitchOff");
            objects.SwitchPrefab = sw.gameObject;
            TreasureBox box = Piece<TreasureBox>(TreasureBox.DefaultSortingOrder).GetComponent<TreasureBox>();
            box.CloseSprite = new Sprite("TreasureBoxClose");
            box.OpenSprite = new Sprite("TreasureBoxOpen");
            box.ItemPopUpPrefab = itemPopUp;
            objects.TreasureBoxPrefab = box.gameObject;
            // Trap and DropItem get no controller, so their Animator's controller stays null
            // unless the data sets one.
            objects.TrapPrefab = Piece<Trap>(Trap.DefaultSortingOrder);
            objects.StatuePrefab = Piece<Statue>(Statue.DefaultSortingOrder, Assets.CharacterController);
            objects.DropItemPrefab = Piece<DropItem>(DropItem.DefaultSortingOrder);
            objects.ActorPrefab = Piece<Actor>(Actor.DefaultSortingOrder, Assets.CharacterController);
            objects.StatueSpawner = new StatueSpawner();

            // Enemies and the player character share Battler's sorting order; only bullets are
            // drawn above it.
            Host.Build.Obj("EnemyManager", null).AddComponent<EnemyManager>().Prefab = Piece<Enemy>(Battler.DefaultSortingOrder, Assets.CharacterController);

            GameObject waitFrame = Host.Build.Obj("WaitFrameEffect", null, typeof(SpriteRenderer), typeof(Animator));
            // This is a single scene object, not a prefab. The Player gets this instance, and it
            // is kept inactive from the start.
            waitFrame.GetComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController { name = "WaitFrame" }.State("Start", 0.5f);
            waitFrame.SetActive(false);
            Player player = Host.Build.Obj("Player", null).AddComponent<Player>();
            // The field is given by name as a string, so a rename in Player must be matched here.
            Host.Build.Set(player, "playCharaData", Assets.Load<PlayCharacterData>("PlayCharacterData"));
            player.PlayCharacterPrefab = Piece<PlayCharacter>(Battler.DefaultSortingOrder, Assets.CharacterController);
            player.WaitFrameEffect = waitFrame;
            // ScreenEffects is built under the Player, and its canvas is the Canvas on the same
            // object.
            GameObject screenEffectsObj = Host.Build.UI("ScreenEffects", player.transform, typeof(Canvas), typeof(ScreenEffects));
            ScreenEffects screenEffects = screenEffectsObj.GetComponent<ScreenEffects>();
            screenEffects.Canvas = screenEffectsObj.GetComponent<Canvas>();
            screenEffects.FadeImagePrefab = UnityPlayer.CreatePrefab("FadeImage", typeof(RectTransform), typeof(Image), typeof(Fade));

            BulletManager bullets = Host.Build.Obj("BulletManager", null).AddComponent<BulletManager>();
            // A bullet is drawn above the actors, so it leaves its shooter's cell and flies over them.
            bullets.Prefab = Piece<Bullet>(Battler.DefaultSortingOrder + 1);
            bullets.BulletData = Assets.Load<BulletData>("BulletData");

            EffectManager effects = Host.Build.Obj("EffectManager", null).AddComponent<EffectManager>();
            // These fields are given by name, as for the Player. Renaming effectData,
            // damagePopUpPrefab or itemPopUpPrefab must be matched here.
            Host.Build.Set(effects, "effectData", effectData);
            GameObject damagePopUp = Animated("DamagePopUp", 0.5f, typeof(RectTransform));
            Host.Build.Text("Text", damagePopUp.transform);
            Host.Build.Set(effects, "damagePopUpPrefab", damagePopUp);
            Host.Build.Set(effects, "itemPopUpPrefab", itemPopUp);

            // This is a second canvas, apart from the "Canvas" that holds the status panel.
            Host.Build.UI("WorldCanvas", null, typeof(Canvas));
            Common.WindowManager();
        }

        /// <summary>"Canvas" with "Panel": the StatusPanel tree its getters look up.</summary>
        static void StatusPanel()
        {
            // The names below form the paths StatusPanel looks up, so renaming any node breaks its
            // getters.
            GameObject canvas = Host.Build.UI("Canvas", null, typeof(Canvas));
            Transform panel = Host.Build.UI("Panel", canvas.transform, typeof(StatusPanel)).transform;
            Transform status = Host.Build.UI("Status01", panel).transform;
            foreach (string name in new[] { "TextHP", "TextMaxHP", "TextShield", "TextCoin", "TextStairs" })
                Host.Build.Text(name, status);
            status = Host.Build.UI("Status02", panel).transform;
            Host.Build.Image("ImageWeapon", status);
            foreach (string name in new[] { "TextWeaponPower", "TextPower", "TextWeaponDurability", "TextDurability" })
                Host.Build.Text(name, status);
            status = Host.Build.UI("Status03", panel).transform;
            // This makes Item01 to Item03, each a Toggle with an "ImageItem" child.
            for (int i = 1; i <= 3; i++)
                Host.Build.Image("ImageItem", Host.Build.UI("Item0" + i, status, typeof(Image), typeof(Toggle)).transform);
            status = Host.Build.UI("Status04", panel).transform;
            foreach (string name in new[] { "IconPray", "IconPowerUp", "IconConfuse" })
                Host.Build.Image(name, status);
        }

        /// <summary>An actor prefab: Rigidbody2D, SpriteRenderer with the sorting order of its class, an Animator (its controller set here or by the data), then the script.</summary>
        static GameObject Piece<T>(int sortingOrder, RuntimeAnimatorController controller = null) where T : Actor
        {
            GameObject prefab = UnityPlayer.CreatePrefab(typeof(T).Name, typeof(Rigidbody2D), typeof(SpriteRenderer), typeof(Animator), typeof(T));
            prefab.GetComponent<SpriteRenderer>().sortingOrder = sortingOrder;
            // A null controller leaves the Animator without one, for the data to supply.
            prefab.GetComponent<Animator>().runtimeAnimatorController = controller;
            return prefab;
        }

        /// <summary>An effect or pop-up prefab whose Animator plays one clip of the given length, ending with an event calling RootAnimation.Destroy.</summary>
        static GameObject Animated(string name, float length, params System.Type[] components)
        {
            // The given components come first, then RootAnimation and Animator. For ItemPopUp that
            // gives SpriteRenderer, RootAnimation, Animator.
            GameObject prefab = UnityPlayer.CreatePrefab(name, components.Append(typeof(RootAnimation)).Append(typeof(Animator)).ToArray());
            // The clip length sets each instance's lifetime: 0.5 s for effects and damage numbers,
            // 1.2 s for the item pop-up.
            prefab.GetComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController { name = name }.State("Play", length).Event("Play", "Destroy");
            return prefab;
        }

        /// <summary>A full-screen UI prefab (opening roll, last-floor event, clear) with its caption.</summary>
        static GameObject FullScreen(string name, string caption)
        {
            GameObject prefab = UnityPlayer.CreatePrefab(name, typeof(RectTransform));
            Host.Build.Text("Text", prefab.transform, caption);
            return prefab;
        }
    }
}
