// Stands in for UnityEngine.EventSystems: the pointer handlers a UI object implements; the player
// sends them to the UI Button or Toggle a click reaches.
namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
    }

    public interface IPointerDownHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }
}
