/*
 * Lets the player pan a picture inside a container by dragging. The grab offset is kept so the
 * picture does not jump to the pointer.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class PicDrag : MonoBehaviour,IDragHandler,IBeginDragHandler 
{
    [SerializeField]
    private RectTransform container;
    Vector2 offect;
    RectTransform rect;
    Camera cameraMain;
    void Start()
    {
        rect=GetComponent< RectTransform>();
        cameraMain=Camera.main;
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        Vector2 localPoint;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(container, eventData.position,cameraMain, out localPoint);
        // Offset between the picture's position and the pointer at drag start, added back on each
        // drag step.
        offect = rect.anchoredPosition-localPoint;
    }

    public void OnDrag(PointerEventData eventData)
    {
        Vector2 localPoint;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(container, eventData.position,cameraMain, out localPoint);
        localPoint += offect;
        // The range on each axis is half the amount by which the picture exceeds the container. A
        // 1200-wide picture in an 800-wide container moves x within -200..200.
        float minX =-( (rect.sizeDelta.x - container.sizeDelta.x) / 2);
        float maxX = (rect.sizeDelta.x - container.sizeDelta.x) / 2;

        localPoint.x = Mathf.Max(minX, Mathf.Min(maxX, localPoint.x));

        float minY = -((rect.sizeDelta.y - container.sizeDelta.y) / 2);
        float maxY = (rect.sizeDelta.y - container.sizeDelta.y) / 2;

        localPoint.y = Mathf.Max(minY, Mathf.Min(maxY, localPoint.y));
        rect.anchoredPosition = localPoint;
    }
}
