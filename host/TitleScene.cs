// The scene "TitleScene", built in code as the scene file would hold it.
namespace Host
{
    public static class TitleScene
    {
        public static void Build()
        {
        }
    }
}
