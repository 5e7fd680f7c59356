// Stand-in for the Unity engine: namespaces that src/ names in using directives without using any of their types.
namespace UnityEngine.Networking
{
    internal static class NamespaceMarker { }
}

namespace UnityEngine.Playables
{
    internal static class NamespaceMarker { }
}
