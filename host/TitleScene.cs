// The scene "TitleScene", built in code as the scene file would hold it.
using UnityEngine;

namespace Host
{
    public static class TitleScene
    {
        public static void Build()
        {
            Common.SceneBasics();
            GameObject canvas = Host.Build.UI("Canvas", null, typeof(Canvas));
            GameTitle title = Host.Build.Obj("GameTitle", null).AddComponent<GameTitle>();
            title.ScoreTmp = Host.Build.Text("ScoreText", canvas.transform);
        }
    }
}
