// Stand-in for UnityEngine.SceneManagement and UnityEngine.Advertisements: one type each, so the game's using lines resolve.
namespace UnityEngine.SceneManagement
{
    public static class SceneManager { }
}

namespace UnityEngine.Advertisements
{
    public static class Advertisement { }
}
