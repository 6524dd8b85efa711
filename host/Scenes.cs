// The scenes, registered with the stand-in player by name.
using UnityEngine;

namespace Host
{
    public static class Scenes
    {
        public static void Register()
        {
            UnityPlayer.RegisterScene("TitleScene", TitleScene.Build);
            UnityPlayer.RegisterScene("SelectScene", SelectScene.Build);
            UnityPlayer.RegisterScene("MainScene", MainScene.Build);
            UnityPlayer.RegisterScene("TestScene", TestScene.Build);
        }
    }
}
