using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Hands the pointer's position to EndDragDelegate when a drag on this object ends.
/// </summary>
public class UGUIForDrag : MonoBehaviour, IEndDragHandler
{
    public delegate void VectorDelegate(Vector2 position);

    public VectorDelegate EndDragDelegate;

    public void OnEndDrag(PointerEventData eventData)
    {
        if (EndDragDelegate != null)
        {
            EndDragDelegate(eventData.position);
        }
    }
}
