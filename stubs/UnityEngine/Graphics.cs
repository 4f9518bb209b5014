// Stands in for Unity's immediate drawing and scene lighting data (Graphics, GL, GUI, Gizmos, LightmapSettings): calls draw nothing, colours set on them are kept.
namespace UnityEngine
{
    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest) { }
        public static void Blit(Texture source, RenderTexture dest, Material mat, int pass) { }
        public static void DrawMeshNow(Mesh mesh, Vector3 position, Quaternion rotation) { }
    }

    public static class GL
    {
        public const int QUADS = 7;

        public static void Begin(int mode) { }
        public static void End() { }
        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor) { }
        public static void LoadOrtho() { }
        public static void PushMatrix() { }
        public static void PopMatrix() { }
        public static void TexCoord2(float x, float y) { }
        public static void Vertex3(float x, float y, float z) { }
    }

    // Immediate-mode GUI: nothing is shown; a button is pressed in the frame mouse button 0 goes
    // up over its rect (GUI space: y from the top of the screen).
    public static class GUI
    {
        public static Color color { get; set; } = Color.white;

        public static void Box(Rect position, string text) { }
        public static void Label(Rect position, string text) { }
        public static bool Button(Rect position, string text)
        {
            return Input.GetMouseButtonUp(0) && position.Contains(new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y));
        }
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;

        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawIcon(Vector3 center, string name, bool allowScaling) { }
    }

    public sealed class LightmapData
    {
    }

    public sealed class LightProbes : Object
    {
        public int count { get { return 0; } }
    }

    // A scene with no baked lightmaps or light probes.
    public static class LightmapSettings
    {
        public static LightmapData[] lightmaps { get; set; } = new LightmapData[0];
        public static LightProbes lightProbes { get; set; }
    }
}
