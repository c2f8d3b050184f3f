/*
 * Makes a UI object follow the pointer while it is dragged and publishes it in a static field for
 * the length of the drag, so other handlers can read which object is moving.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class DragAndDrop : MonoBehaviour,IBeginDragHandler,IDragHandler,IEndDragHandler {

    public static GameObject itemDragged;
    Vector3 startPosition;
    Transform startParent;
    object p;
	
    public void OnBeginDrag(PointerEventData eventData)
    {
        itemDragged = gameObject;
        startPosition = transform.position;
        startParent = transform.parent;
        
    }

    public void OnDrag(PointerEventData eventData)
    {
        // Input.mousePosition is in screen pixels, so it matches the object's position directly
        // only on a Screen Space - Overlay canvas.
        transform.position = Input.mousePosition;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        itemDragged = null;
        // The starting position is restored only when the parent at the end of the drag differs
        // from the one at the start.
        if (transform.parent != startParent)
        {
            transform.position = startPosition;
        }
    }
}
