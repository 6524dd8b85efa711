// Stand-in for Unity's SceneManager (see README): scenes are builders registered with UnityPlayer.
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public class SceneManager
    {
        /// <summary>Loads the scene at the end of the current frame.</summary>
        public static void LoadScene(string sceneName)
        {
            PlayerLoop.LoadScene(sceneName);
        }

        /// <summary>Progress reaches 0.9 after a frame and waits there while allowSceneActivation is false.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            return PlayerLoop.LoadSceneAsync(sceneName);
        }

        public static Scene GetActiveScene()
        {
            return new Scene { name = PlayerLoop.s_SceneName };
        }
    }
}
