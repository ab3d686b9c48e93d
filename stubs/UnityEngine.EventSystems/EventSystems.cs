// Stand-in for Unity's event system types: a run ends a drag by calling OnEndDrag on the handler
// with the pointer's data, as Unity's EventSystem would.
namespace UnityEngine.EventSystems
{
    public interface IEndDragHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }

    public class PointerEventData
    {
        public Vector2 position { get; set; }
    }
}
