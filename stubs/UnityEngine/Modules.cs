// Stand-in for the Unity engine, not Unity's code: the effect, UI and scene members the game's scripts call.
namespace UnityEngine.VFX
{
    public class VisualEffect : Behaviour
    {
        /// <summary>
        /// Does nothing here; Unity starts the effect.
        /// </summary>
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

    // The scenes are in Engine.Scenes; a load happens at the end of the frame.
    public static class SceneManager
    {
        public static void LoadScene(int sceneBuildIndex) => Engine.pendingScene = sceneBuildIndex;
        public static Scene GetActiveScene() => new() { buildIndex = Engine.activeScene };
    }
}
