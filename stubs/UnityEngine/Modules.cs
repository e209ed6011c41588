// Stand-in for the Unity engine, not Unity's code: its effect, UI and scene modules, as far as the game's scripts call them.
namespace UnityEngine.VFX
{
    // Draws nothing: there is no renderer.
    public class VisualEffect : Behaviour
    {
        public void Play()
        {
        }
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public RectTransform rectTransform => GetComponent<RectTransform>();
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex;
    }

    // The host registers the scenes in Engine.Scenes; a load happens at the end of the frame.
    public static class SceneManager
    {
        public static void LoadScene(int sceneBuildIndex) => Engine.pendingScene = sceneBuildIndex;
        public static Scene GetActiveScene() => new() { buildIndex = Engine.activeScene };
    }
}
