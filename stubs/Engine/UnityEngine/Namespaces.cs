// Stand-ins for Unity namespaces that the game's files import but take nothing from; each holds
// one of Unity's types so that the namespace exists.
namespace UnityEngine.Assertions
{
    public static class Assert
    {
    }
}

namespace UnityEngine.PlayerLoop
{
    public struct Initialization
    {
    }
}
