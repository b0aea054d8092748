// Stand-in for Unity's engine (UnityEngine.Networking): the game only names the namespace.
namespace UnityEngine.Networking
{
    internal static class NamespaceMarker { }
}
