// Stands in for UnityEngine.Camera: keeps its settings, computes its matrices and screen/world conversions as Unity does, and Render draws nothing but sends the camera messages.
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }
    public enum RenderingPath { UsePlayerSettings = -1 }

    public sealed class Camera : Behaviour
    {
        [SerializeField] private CameraClearFlags m_ClearFlags = CameraClearFlags.Skybox;
        [SerializeField] private Color m_BackGroundColor = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0f);
        [SerializeField] private Rect m_NormalizedViewPortRect = new Rect(0f, 0f, 1f, 1f);
        [SerializeField] private float m_NearClipPlane = 0.3f;
        [SerializeField] private float m_FarClipPlane = 1000f;
        [SerializeField] private float m_FieldOfView = 60f;
        [SerializeField] private bool m_Orthographic;
        [SerializeField] private float m_OrthographicSize = 5f;
        [SerializeField] private float m_Depth;
        [SerializeField] private int m_CullingMask = -1;
        [SerializeField] private RenderingPath m_RenderingPath = RenderingPath.UsePlayerSettings;
        [SerializeField] private RenderTexture m_TargetTexture;
        [SerializeField] private bool m_OcclusionCulling = true;
        [SerializeField] private bool m_HDR;
        [SerializeField] private OpaqueSortMode m_OpaqueSortMode;
        [System.NonSerialized] private bool m_ImplicitProjection = true;
        [System.NonSerialized] private Matrix4x4 m_ProjectionMatrix;
        [System.NonSerialized] private Shader m_ReplacementShader;
        [System.NonSerialized] private string m_ReplacementTag;

        // Enabled cameras on active objects in the loaded scenes, in the order they were made.
        public static Camera[] allCameras
        {
            get
            {
                var cameras = new List<Camera>();
                foreach (GameObject go in PlayerLoop.SceneObjects())
                {
                    if (!PlayerLoop.IsLive(go)) continue;
                    foreach (Camera c in go.GetComponents<Camera>())
                        if (c.enabled) cameras.Add(c);
                }
                return cameras.ToArray();
            }
        }

        // The first enabled camera whose GameObject is named "Main Camera" or "MainCamera", else
        // the first enabled camera.
        public static Camera main
        {
            get
            {
                Camera[] cameras = allCameras;
                // Unity picks the first enabled camera tagged MainCamera, not one with that name,
                // and gives null when no enabled camera has the tag; this stub checks names and
                // falls back to the first camera found.
                foreach (Camera c in cameras)
                    if (c.gameObject.name == "Main Camera" || c.gameObject.name == "MainCamera") return c;
                return cameras.Length > 0 ? cameras[0] : null;
            }
        }

        public CameraClearFlags clearFlags { get { return m_ClearFlags; } set { m_ClearFlags = value; } }
        public Color backgroundColor { get { return m_BackGroundColor; } set { m_BackGroundColor = value; } }
        public float nearClipPlane { get { return m_NearClipPlane; } set { m_NearClipPlane = value; } }
        public float farClipPlane { get { return m_FarClipPlane; } set { m_FarClipPlane = value; } }
        public float fieldOfView { get { return m_FieldOfView; } set { m_FieldOfView = value; } }
        public bool orthographic { get { return m_Orthographic; } set { m_Orthographic = value; } }
        public float orthographicSize { get { return m_OrthographicSize; } set { m_OrthographicSize = value; } }
        public float depth { get { return m_Depth; } set { m_Depth = value; } }
        public int cullingMask { get { return m_CullingMask; } set { m_CullingMask = value; } }
        public RenderingPath renderingPath { get { return m_RenderingPath; } set { m_RenderingPath = value; } }
        public RenderTexture targetTexture { get { return m_TargetTexture; } set { m_TargetTexture = value; } }
        public bool useOcclusionCulling { get { return m_OcclusionCulling; } set { m_OcclusionCulling = value; } }
        public bool hdr { get { return m_HDR; } set { m_HDR = value; } }
        public OpaqueSortMode opaqueSortMode { get { return m_OpaqueSortMode; } set { m_OpaqueSortMode = value; } }

        public Rect rect
        {
            get { return m_NormalizedViewPortRect; }
            set { m_NormalizedViewPortRect = value; }
        }

        public void SetReplacementShader(Shader shader, string replacementTag)
        {
            m_ReplacementShader = shader;
            m_ReplacementTag = replacementTag;
        }

        public void ResetReplacementShader()
        {
            m_ReplacementShader = null;
            m_ReplacementTag = null;
        }

        // The command buffers added, each with the camera event it runs at, in the order added;
        // Unity runs them each time the camera renders (here nothing is drawn).
        [System.NonSerialized] private List<KeyValuePair<CameraEvent, CommandBuffer>> m_CommandBuffers = new List<KeyValuePair<CameraEvent, CommandBuffer>>();

        public void AddCommandBuffer(CameraEvent evt, CommandBuffer buffer)
        {
            m_CommandBuffers.Add(new KeyValuePair<CameraEvent, CommandBuffer>(evt, buffer));
        }

        public void RemoveCommandBuffer(CameraEvent evt, CommandBuffer buffer)
        {
            // This removes only the first matching pair; Unity removes every occurrence of a
            // buffer that was added more than once at the same camera event.
            m_CommandBuffers.Remove(new KeyValuePair<CameraEvent, CommandBuffer>(evt, buffer));
        }

        public void CopyFrom(Camera other)
        {
            m_ClearFlags = other.m_ClearFlags;
            m_BackGroundColor = other.m_BackGroundColor;
            m_NormalizedViewPortRect = other.m_NormalizedViewPortRect;
            m_NearClipPlane = other.m_NearClipPlane;
            m_FarClipPlane = other.m_FarClipPlane;
            m_FieldOfView = other.m_FieldOfView;
            m_Orthographic = other.m_Orthographic;
            m_OrthographicSize = other.m_OrthographicSize;
            m_Depth = other.m_Depth;
            m_CullingMask = other.m_CullingMask;
            m_RenderingPath = other.m_RenderingPath;
            m_TargetTexture = other.m_TargetTexture;
            m_OcclusionCulling = other.m_OcclusionCulling;
            m_HDR = other.m_HDR;
            m_OpaqueSortMode = other.m_OpaqueSortMode;
            m_ImplicitProjection = other.m_ImplicitProjection;
            m_ProjectionMatrix = other.m_ProjectionMatrix;
            transform.position = other.transform.position;
            transform.rotation = other.transform.rotation;
            gameObject.layer = other.gameObject.layer;
        }

        // Draws nothing; the behaviours on the camera's GameObject still get OnPreCull,
        // OnPreRender and OnPostRender, as when Unity renders it.
        public void Render()
        {
            SendCameraMessage("OnPreCull");
            SendCameraMessage("OnPreRender");
            SendCameraMessage("OnPostRender");
        }

        private void SendCameraMessage(string message)
        {
            foreach (MonoBehaviour behaviour in GetComponents<MonoBehaviour>())
                if (behaviour.isActiveAndEnabled) PlayerLoop.Send(behaviour, message);
        }

        // ---- matrices (column-major float[16], index = row + 4 * column, as Matrix4x4) ----

        // The viewport in pixels: rect scaled to the target texture, else to the screen.
        internal Rect PixelRect()
        {
            float w = m_TargetTexture != null ? m_TargetTexture.width : Screen.width;
            float h = m_TargetTexture != null ? m_TargetTexture.height : Screen.height;
            Rect r = m_NormalizedViewPortRect;
            float x0 = Mathf.Clamp01(r.x), y0 = Mathf.Clamp01(r.y);
            float x1 = Mathf.Clamp01(r.x + r.width), y1 = Mathf.Clamp01(r.y + r.height);
            return new Rect(x0 * w, y0 * h, (x1 - x0) * w, (y1 - y0) * h);
        }

        private float Aspect()
        {
            Rect p = PixelRect();
            return p.height > 0f ? p.width / p.height : 1f;
        }

        public Matrix4x4 projectionMatrix
        {
            get { return m_ImplicitProjection ? ToMatrix(ImplicitProjection()) : m_ProjectionMatrix; }
            set { m_ProjectionMatrix = value; m_ImplicitProjection = false; }
        }

        public void ResetProjectionMatrix()
        {
            m_ImplicitProjection = true;
        }

        private float[] ImplicitProjection()
        {
            var m = new float[16];
            float n = m_NearClipPlane, f = m_FarClipPlane, aspect = Aspect();
            if (m_Orthographic)
            {
                float t = m_OrthographicSize, r = t * aspect;
                m[0] = 1f / r;
                m[5] = 1f / t;
                m[10] = -2f / (f - n);
                m[14] = -(f + n) / (f - n);
                m[15] = 1f;
            }
            else
            {
                float cot = 1f / Mathf.Tan(m_FieldOfView * 0.5f * Mathf.Deg2Rad);
                m[0] = cot / aspect;
                m[5] = cot;
                m[10] = -(f + n) / (f - n);
                m[14] = -2f * f * n / (f - n);
                m[11] = -1f;
            }
            return m;
        }

        // World to camera space; camera space looks down -z, as in OpenGL.
        public Matrix4x4 worldToCameraMatrix
        {
            get { return ToMatrix(WorldToCamera()); }
        }

        private float[] WorldToCamera()
        {
            float[] trs = ToArray(Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one));
            var m = new float[16];
            for (int r = 0; r < 3; r++)
            {
                for (int c = 0; c < 3; c++) m[r + 4 * c] = trs[c + 4 * r];
                m[r + 12] = -(trs[0 + 4 * r] * trs[12] + trs[1 + 4 * r] * trs[13] + trs[2 + 4 * r] * trs[14]);
            }
            m[15] = 1f;
            for (int c = 0; c < 4; c++) m[2 + 4 * c] = -m[2 + 4 * c];
            return m;
        }

        // Unity's oblique near-plane projection for a clip plane given in camera space.
        public Matrix4x4 CalculateObliqueMatrix(Vector4 clipPlane)
        {
            float[] p = ToArray(projectionMatrix);
            float[] inv = Invert(p);
            float[] plane = { clipPlane.x, clipPlane.y, clipPlane.z, clipPlane.w };
            float[] corner = { plane[0] >= 0f ? 1f : -1f, plane[1] >= 0f ? 1f : -1f, 1f, 1f };
            var q = new float[4];
            for (int r = 0; r < 4; r++)
                for (int c = 0; c < 4; c++) q[r] += inv[r + 4 * c] * corner[c];
            float dot = plane[0] * q[0] + plane[1] * q[1] + plane[2] * q[2] + plane[3] * q[3];
            float scale = 2f / dot;
            for (int c = 0; c < 4; c++) p[2 + 4 * c] = plane[c] * scale - p[3 + 4 * c];
            return ToMatrix(p);
        }

        // Screen pixels (z = depth in world units in front of the camera) to a world point.
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float[] toCamera = Invert(ToArray(projectionMatrix));
            Rect p = PixelRect();
            float nx = p.width > 0f ? (position.x - p.x) / p.width * 2f - 1f : 0f;
            float ny = p.height > 0f ? (position.y - p.y) / p.height * 2f - 1f : 0f;
            float[] near = Apply(toCamera, nx, ny, -1f, true);
            float[] far = Apply(toCamera, nx, ny, 1f, true);
            float dz = far[2] - near[2];
            float t = dz != 0f ? (-position.z - near[2]) / dz : 0f;
            float cx = near[0] + (far[0] - near[0]) * t;
            float cy = near[1] + (far[1] - near[1]) * t;
            float cz = near[2] + dz * t;
            float[] world = Apply(Invert(WorldToCamera()), cx, cy, cz, false);
            return new Vector3(world[0], world[1], world[2]);
        }

        // A world point to screen pixels; z is its depth in world units in front of the camera.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            float[] cam = Apply(WorldToCamera(), position.x, position.y, position.z, false);
            float[] proj = ToArray(projectionMatrix);
            var clip = new float[4];
            for (int r = 0; r < 4; r++)
                clip[r] = proj[r] * cam[0] + proj[r + 4] * cam[1] + proj[r + 8] * cam[2] + proj[r + 12];
            float w = clip[3] != 0f ? clip[3] : 1f;
            Rect p = PixelRect();
            return new Vector3(p.x + (clip[0] / w + 1f) * 0.5f * p.width, p.y + (clip[1] / w + 1f) * 0.5f * p.height, -cam[2]);
        }

        // The ray from the near plane through a screen point.
        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 from = ScreenToWorldPoint(new Vector3(position.x, position.y, m_NearClipPlane));
            Vector3 to = ScreenToWorldPoint(new Vector3(position.x, position.y, m_NearClipPlane + 1f));
            return new Ray(from, (to - from).normalized);
        }

        private static float[] Apply(float[] m, float x, float y, float z, bool divide)
        {
            var v = new float[4];
            for (int r = 0; r < 4; r++) v[r] = m[r] * x + m[r + 4] * y + m[r + 8] * z + m[r + 12];
            if (divide && v[3] != 0f) for (int r = 0; r < 3; r++) v[r] /= v[3];
            return v;
        }

        private static float[] ToArray(Matrix4x4 m)
        {
            var a = new float[16];
            for (int i = 0; i < 16; i++) a[i] = m[i];
            return a;
        }

        private static Matrix4x4 ToMatrix(float[] a)
        {
            var m = new Matrix4x4();
            for (int i = 0; i < 16; i++) m[i] = a[i];
            return m;
        }

        // General 4x4 inverse by Gauss-Jordan elimination (zero matrix when singular).
        private static float[] Invert(float[] m)
        {
            var a = new double[4, 8];
            for (int r = 0; r < 4; r++)
            {
                for (int c = 0; c < 4; c++) a[r, c] = m[r + 4 * c];
                a[r, 4 + r] = 1.0;
            }
            for (int col = 0; col < 4; col++)
            {
                int pivot = col;
                for (int r = col + 1; r < 4; r++) if (System.Math.Abs(a[r, col]) > System.Math.Abs(a[pivot, col])) pivot = r;
                if (System.Math.Abs(a[pivot, col]) < 1e-12) return new float[16];
                for (int c = 0; c < 8; c++) { double t = a[col, c]; a[col, c] = a[pivot, c]; a[pivot, c] = t; }
                double d = a[col, col];
                for (int c = 0; c < 8; c++) a[col, c] /= d;
                for (int r = 0; r < 4; r++)
                {
                    if (r == col) continue;
                    double f = a[r, col];
                    if (f == 0.0) continue;
                    for (int c = 0; c < 8; c++) a[r, c] -= f * a[col, c];
                }
            }
            var result = new float[16];
            for (int r = 0; r < 4; r++)
                for (int c = 0; c < 4; c++) result[r + 4 * c] = (float)a[r, 4 + c];
            return result;
        }
    }
}
