// Stand-in for Unity's UnityEngine.Playables (see README): the scripts only import the namespace.
namespace UnityEngine.Playables
{
    public class PlayableDirector : Behaviour { }
}
