// Stand-in for Unity's UnityEngine.Rendering (see README): the scripts only import the namespace.
namespace UnityEngine.Rendering
{
    public sealed class SortingGroup : Behaviour { }
}
