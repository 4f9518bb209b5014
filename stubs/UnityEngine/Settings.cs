// Stands in for UnityEngine.QualitySettings, Screen (with Resolution) and SystemInfo: settings are kept, the device is a desktop-class machine unless the host sets another.
namespace UnityEngine
{
    public enum AnisotropicFiltering { Disable, Enable, ForceEnable }
    public enum BlendWeights { OneBone = 1, TwoBones = 2, FourBones = 4 }

    public static class QualitySettings
    {
        public static AnisotropicFiltering anisotropicFiltering { get; set; } = AnisotropicFiltering.Enable;
        public static int antiAliasing { get; set; }
        public static bool billboardsFaceCameraPosition { get; set; } = true;
        public static BlendWeights blendWeights { get; set; } = BlendWeights.FourBones;
        public static float lodBias { get; set; } = 1f;
        public static int masterTextureLimit { get; set; }
        public static int vSyncCount { get; set; } = 1;

        internal static void ResetState()
        {
            anisotropicFiltering = AnisotropicFiltering.Enable;
            antiAliasing = 0;
            billboardsFaceCameraPosition = true;
            blendWeights = BlendWeights.FourBones;
            lodBias = 1f;
            masterTextureLimit = 0;
            vSyncCount = 1;
        }
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    // A 1920x1080 display at 96 dpi; SetResolution changes the size at once.
    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static float dpi { get { return 96f; } }

        public static Resolution currentResolution
        {
            get { return new Resolution { width = 1920, height = 1080 }; }
        }

        /// <summary>
        /// The fullscreen argument is ignored here, while Unity also switches the window into or
        /// out of full screen.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }

        internal static void ResetState()
        {
            width = 1920;
            height = 1080;
        }
    }

    public static class SystemInfo
    {
        public static string deviceModel { get { return "Desktop PC"; } }
        public static string graphicsDeviceName { get; internal set; } = "Desktop GPU";
        public static Rendering.GraphicsDeviceType graphicsDeviceType { get; internal set; } = Rendering.GraphicsDeviceType.Direct3D11;
        public static int graphicsMemorySize { get; internal set; } = 4096;
        public static int graphicsShaderLevel { get; internal set; } = 50;
        public static int processorCount { get { return 8; } }
        public static int systemMemorySize { get; internal set; } = 16384;
        public static bool supports3DTextures { get { return true; } }

        /// <summary>
        /// Answers true for every format, whereas Unity answers by what the device's graphics
        /// hardware supports.
        /// </summary>
        public static bool SupportsRenderTextureFormat(RenderTextureFormat format) { return true; }

        internal static void ResetState()
        {
            EngineHost.Device(Rendering.GraphicsDeviceType.Direct3D11, "Desktop GPU", 50, 16384, 4096);
        }
    }
}
