// Stand-in for Code Stage's Advanced FPS Counter: counts frames per second on the engine loop, draws nothing.
using UnityEngine;

namespace CodeStage.AdvancedFPSCounter
{
    public class AFPSCounter : MonoBehaviour
    {
        /// <summary>Frames per second over the last half-second interval.</summary>
        public float LastValue;
        static AFPSCounter instance;
        int frames;
        float elapsed;

        /// <summary>Adds the counter's object to the scene, or returns the one already there.</summary>
        public static AFPSCounter AddToScene()
        {
            if (instance == null)
            {
                GameObject go = new GameObject("Advanced FPS Counter");
                instance = go.AddComponent<AFPSCounter>();
                DontDestroyOnLoad(go);
            }
            return instance;
        }

        void Update()
        {
            frames++;
            elapsed += Time.unscaledDeltaTime;
            if (elapsed >= 0.5f)
            {
                LastValue = frames / elapsed;
                frames = 0;
                elapsed = 0;
            }
        }
    }
}
