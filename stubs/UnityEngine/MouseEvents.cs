// Stands in for Unity's mouse messages (internal): each frame, before Update, the object whose
// collider is under the pointer gets OnMouseEnter, OnMouseOver and OnMouseExit, and button 0
// sends OnMouseDown there, then OnMouseDrag while held and OnMouseUp (OnMouseUpAsButton when
// still over it) to the object that got the down.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    internal static class MouseEvents
    {
        const int IgnoreRaycastLayer = 2;

        static GameObject s_Over, s_Down;

        internal static void Reset()
        {
            s_Over = s_Down = null;
        }

        internal static void Send()
        {
            GameObject hit = Hit(Input.mousePosition);
            if (Input.GetMouseButtonDown(0))
            {
                s_Down = hit;
                Send(hit, "OnMouseDown");
            }
            else if (s_Down != null && Input.GetMouseButtonUp(0))
            {
                Send(s_Down, "OnMouseUp");
                if (s_Down == hit)
                    Send(hit, "OnMouseUpAsButton");
                s_Down = null;
            }
            else if (s_Down != null && Input.GetMouseButton(0))
                Send(s_Down, "OnMouseDrag");

            if (hit != s_Over)
            {
                Send(s_Over, "OnMouseExit");
                Send(hit, "OnMouseEnter");
            }
            s_Over = hit;
            Send(hit, "OnMouseOver");
        }

        static void Send(GameObject go, string message)
        {
            if (go != null)
                EngineHost.SendMessage(go, message);
        }

        // The nearest collider under the pointer, through the cameras whose view holds it, the
        // highest depth first: the first camera whose ray meets a collider on its culling mask.
        static GameObject Hit(Vector3 pointer)
        {
            var colliders = new List<Collider>();
            foreach (GameObject go in PlayerLoop.SceneObjects())
            {
                if (go.layer == IgnoreRaycastLayer || !PlayerLoop.IsLive(go))
                    continue;
                foreach (Component c in go.m_Components)
                {
                    var collider = c as Collider;
                    if (collider != null && collider.enabled)
                        colliders.Add(collider);
                }
            }
            // Stable, so cameras of one depth keep the order they were made in.
            foreach (Camera camera in Camera.allCameras.OrderByDescending(c => c.depth))
            {
                if (!camera.PixelRect().Contains(pointer))
                    continue;
                Ray ray = camera.ScreenPointToRay(pointer);
                float nearest = camera.farClipPlane - camera.nearClipPlane, distance;
                Collider found = null;
                foreach (Collider collider in colliders)
                {
                    if ((camera.cullingMask & (1 << collider.gameObject.layer)) != 0 && collider.Raycast(ray, out distance) && distance < nearest)
                    {
                        nearest = distance;
                        found = collider;
                    }
                }
                if (found != null)
                    return found.gameObject;
            }
            return null;
        }
    }
}
