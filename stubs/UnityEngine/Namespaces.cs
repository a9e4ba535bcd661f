// Stand-ins for the Unity namespaces the game's scripts import without calling into them.
namespace UnityEngine.Events
{
    public delegate void UnityAction();
}

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser { string userName { get; } }
}

namespace UnityEngine.Advertisements
{
    public static class Advertisement { public static bool isInitialized => false; }
}
