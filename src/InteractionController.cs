/*
 * A single popup with a close button that attaches itself to whichever AnswerEditor was last
 * pressed. The instance is created lazily from the Prefabs/Interaction resource and held in a
 * static field, along with the selected item. Closing deletes that item through its Remove call
 * and collapses the popup.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class InteractionController : MonoBehaviour
{
	private static InteractionController controller;

	[SerializeField]
	Button close_btn;

	static AnswerEditor sceneItem;
	static RectTransform rect;

	public static void Show(AnswerEditor item)
	{
        // Pressing the item that is already selected leaves the popup as it is, without replaying
        // the open animation.
        if (sceneItem == item)
        {
            return;
        }
		if (null == controller)
		{
			controller = Instantiate(Resources.Load<InteractionController>("Prefabs/Interaction"));
			rect=controller.GetComponent<RectTransform>();
		}

		var rectTran = item.GetComponent<RectTransform>();

		controller.transform.position = item.transform.position;
		controller.transform.SetParent(item.transform);
		if (null!=rect)
		{
		  // This shifts the popup from the item's position by half the item's width to the right,
		  // and up by half the item's height plus half its own height. An item of 100 by 80 with a
		  // popup 40 high gives +50, +60.
		  rect.anchoredPosition=new Vector2(  rect.anchoredPosition.x + rectTran.sizeDelta.x * 0.5f , rect.anchoredPosition.y+( rectTran.sizeDelta.y * 0.5f+rect.sizeDelta.y*0.5f));
		}
		

		controller.OnShow(item);
	}

	public static void Hide()
	{
	    if (null != controller)
	    {
	        controller.OnHide();
	    }
	}

	void Start()
	{
		close_btn.onClick.AddListener(() =>
		{
		    if (sceneItem)
		    {
		        sceneItem.Remove();
		        Destroy(sceneItem.gameObject);
		        transform.DOScaleY(0, 0.3f).SetEase(Ease.InBack);
		    }
		});

		// The popup gets its own canvas with override sorting, so it draws on the Dialog sorting
		// layer at order 1. The GraphicRaycaster lets that nested canvas receive clicks.
		Canvas canvas = gameObject.AddComponent<Canvas> ();

		gameObject.AddComponent<GraphicRaycaster> ();

		canvas.overrideSorting = true;

		canvas.sortingLayerName = "Dialog";

		canvas.sortingOrder = 1;
    }

	void OnShow(AnswerEditor item)
	{
		sceneItem = item;
		transform.localScale = new Vector3 (1f, 0f, 1f);
		transform.DOScaleY(1, 0.3f).SetEase(Ease.OutBack);
	}

	void OnHide()
	{
		transform.DOScaleY(0, 0.3f).SetEase(Ease.InBack);
		sceneItem = null;
	}
}
