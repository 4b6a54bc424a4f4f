// Stand-in for the Unity engine: namespaces the scripts import without using anything from them.
namespace UnityEngine.Networking
{
    internal class Placeholder
    {
    }
}

namespace UnityEngine.Assertions
{
    internal class Placeholder
    {
    }
}
