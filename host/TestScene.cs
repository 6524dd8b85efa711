// The scene "TestScene", built in code as the scene file would hold it: GameTest's sandbox with a small
// painted map, one actor, its screen effects, the kept transition canvas and "Main Camera".
using UnityEngine;
using UnityEngine.Tilemaps;
using UnityEngine.UI;

namespace Host
{
    public static class TestScene
    {
        public static void Build()
        {
            Common.SceneBasics();

            // The map painted in the scene: a maze dug through AutoTilemap's own members, so every odd cell,
            // (3,-3) among them, is floor.
            AutoTilemap autoTilemap = Host.Build.Grid(Tile("WallTile"), Tile("GroundTile"));
            autoTilemap.AutoMappingExpandWall(9, 9);
            while (autoTilemap.PlaceTile(3, 3, autoTilemap.groundTilemapIndex)) { }

            // The sandbox actor.
            GameObject actor = Host.Build.Obj("Actor", null, typeof(Rigidbody2D), typeof(Animator), typeof(SpriteRenderer), typeof(Actor));
            actor.GetComponent<Animator>().runtimeAnimatorController = Assets.CharacterController;
            actor.GetComponent<SpriteRenderer>().sortingLayerName = "Player";

            // Screen effects on their own canvas, with the fade image prefab.
            GameObject fadeImage = UnityPlayer.CreatePrefab("FadeImage", typeof(RectTransform), typeof(Image), typeof(Fade));
            GameObject effects = Host.Build.UI("ScreenEffects", null, typeof(Canvas), typeof(ScreenEffects));
            ScreenEffects screenEffects = effects.GetComponent<ScreenEffects>();
            screenEffects.Canvas = effects.GetComponent<Canvas>();
            screenEffects.FadeImagePrefab = fadeImage;

            GameTest game = Host.Build.Obj("GameTest", null, typeof(GameTest)).GetComponent<GameTest>();
            game.autoTilemap = autoTilemap;
            game.actor = actor.GetComponent<Actor>();
            game.screenEffects = screenEffects;
            game.actorPrefab = UnityPlayer.CreatePrefab("Actor", typeof(Rigidbody2D), typeof(Animator), typeof(SpriteRenderer), typeof(Actor));
        }

        static Tile Tile(string name)
        {
            Tile tile = ScriptableObject.CreateInstance<Tile>();
            tile.name = name;
            return tile;
        }
    }
}
