// Stand-in for UnityEngine.SceneManagement and UnityEngine.EventSystems: the scripts import both and use neither,
// so each namespace holds only what lets its `using` compile.
namespace UnityEngine.SceneManagement
{
    internal static class SceneManagementUnused
    {
    }
}

namespace UnityEngine.EventSystems
{
    internal static class EventSystemsUnused
    {
    }
}
