// Stand-in for the Unity engine (stubs/): asynchronous scene loading; nothing is drawn or heard, no scenes exist, requests are only recorded.
namespace UnityEngine
{
    // Progress rises by a tenth each frame to 0.9, and one frame later reaches 1 and isDone.
    public class AsyncOperation
    {
        private int m_Frames;

        internal AsyncOperation()
        {
            UnityStub.Engine.FrameEnded += Step;
        }

        public float progress { get; private set; }
        public bool isDone { get; private set; }

        private void Step()
        {
            m_Frames++;
            if (m_Frames < 10)
            {
                progress = m_Frames / 10f;
                return;
            }
            progress = 1f;
            isDone = true;
            UnityStub.Engine.FrameEnded -= Step;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // Host-readable: the scene most recently asked for, or null.
        public static string requestedScene { get; set; }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            requestedScene = sceneName;
            return new AsyncOperation();
        }
    }
}
