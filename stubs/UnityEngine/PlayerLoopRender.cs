// Stands in for the rendering part of Unity's frame (internal): each enabled camera renders (it draws nothing; its camera messages are sent), then OnGUI; and the reset of part 2's static state.
using System.Linq;

namespace UnityEngine
{
    internal static partial class PlayerLoop
    {
        // Cameras in depth order, as Unity renders them.
        static partial void Render()
        {
            foreach (Camera camera in Camera.allCameras.OrderBy(c => c.depth))
            {
                if (camera != null && camera.enabled)
                    camera.Render();
            }
            foreach (var mb in s_Behaviours.ToArray())
            {
                if (mb.m_EnabledState && mb.m_Started && !mb.m_Destroyed)
                    Send(mb, "OnGUI");
            }
        }

        static partial void ResetOthers()
        {
            Shader.ResetState();
            QualitySettings.ResetState();
            Screen.ResetState();
            SystemInfo.ResetState();
            RenderTexture.s_Temporary.Clear();
            ParticleSystem.s_WithStopAction.Clear();
            RenderTexture.active = null;
            GUI.color = Color.white;
            Gizmos.color = Color.white;
        }
    }
}
