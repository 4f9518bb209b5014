// Stands in for Unity's UnityEngine.Gradient.
namespace UnityEngine
{
    // src never sets keys, so every gradient is Unity's default: white, opaque, at every time.
    public class Gradient
    {
        public Color Evaluate(float time) { return Color.white; }
    }
}
