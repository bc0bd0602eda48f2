/*
 * A draggable, numbered answer marker spawned by AnswerBuild. Init must run before any drag,
 * because it sets the id, the container and the RectTransform that the drag handlers use. Dragging
 * keeps the grab offset, brings the marker to the front and clamps it inside the container.
 * Pressing the marker opens the InteractionController popup, whose close button calls Remove to
 * raise AnswerRemoveEvent with this id.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class AnswerEditor :  MonoBehaviour,IPointerDownHandler, IDragHandler,IBeginDragHandler,IEndDragHandler
{
    [SerializeField]
	Text number;

	int id;
	Vector2 offect;
	Camera cameraMain;
	Image image;
	RectTransform rect;
	RectTransform container;
	void Start()
	{  
	 cameraMain=Camera.main;
	}

	public void Init(int id,RectTransform container,Vector2 anchoredPosition)
	{
		this.id = id;
		this.container = container;
		rect =GetComponent<RectTransform>();
		rect.anchoredPosition=anchoredPosition;
    	number.text=id.ToString();
	}

	public void SetImage(float fillAmount, Color color)
	{
		image = GetComponent<Image>();
		image.fillAmount = fillAmount;
		image.color=color;
	}

	public RectTransform GetRectTransform()
	{
		return rect;
	}

	public void OnBeginDrag(PointerEventData eventData)
	{
		Vector2 localPoint;
		RectTransformUtility.ScreenPointToLocalPointInRectangle(container, eventData.position,cameraMain, out localPoint);
		// This offset between the marker and the pointer keeps the marker from jumping to put its
		// pivot under the finger.
		offect = rect.anchoredPosition-localPoint;
		// Moving the marker to the last sibling draws it above the other markers.
		transform.SetSiblingIndex(transform.parent.childCount-1);
	}

	
	public void OnDrag(PointerEventData eventData)
	{
		Vector2 localPoint;
		RectTransformUtility.ScreenPointToLocalPointInRectangle(container, eventData.position,cameraMain, out localPoint);
		localPoint += offect;
		// Positions are clamped to half the container's size on each axis. An 800 by 600 container
		// allows x in -400..400 and y in -300..300.
		float minX =-( container.sizeDelta.x / 2);
		float maxX = container.sizeDelta.x / 2;

		localPoint.x = Mathf.Max(minX, Mathf.Min(maxX, localPoint.x));

		float minY = -(container.sizeDelta.y / 2);
		float maxY = container.sizeDelta.y / 2;

		localPoint.y = Mathf.Max(minY, Mathf.Min(maxY, localPoint.y));
		rect.anchoredPosition = localPoint;
	}

	public void OnEndDrag(PointerEventData eventData)
	{
	    PlatformUtils.ReportEvent("online", "set_diff", "drag");
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		InteractionController.Show (this);
        
	}

	public void Remove()
	{
		GameEvents.AnswerRemoveEvent.Invoke(id);
	}
}
