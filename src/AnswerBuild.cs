/*
 * Lets the player place numbered answer markers by clicking this panel, and removes them again,
 * with at most five alive at a time. A click becomes a point local to this panel and is broadcast
 * through GameEvents.AnswerBuildEvent. BuildItem, subscribed in Start, handles that event by
 * spawning a copy of the AnswerEditor prefab under the parent container. Removal comes back
 * through AnswerRemoveEvent, which frees the marker's id for reuse and lowers the build count.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

public class AnswerItem
{
	public int id;
	public RectTransform rect;
}

public class AnswerBuild : MonoBehaviour, IPointerClickHandler
{
    public AnswerEditor correct;

	Camera cameraMain;

	RectTransform rect;
	RectTransform container;
	int permission;
	int buildCout;

	int answerId;
	List<int> idleList;
	[HideInInspector]
	public List<AnswerItem> answers;
	readonly int  maxBuildCount= 5;
	bool isBuild = true;

	void Start ()
	{
		cameraMain=Camera.main;
		idleList = new List<int> ();
		answers = new List<AnswerItem> ();
		rect=GetComponent< RectTransform>();
		container=transform.parent.GetComponent<RectTransform>();
	
		GameEvents.AnswerBuildEvent.AddListener (BuildItem);
		GameEvents.AnswerRemoveEvent.AddListener (OnRemove);
	}

    void OnDestroy()
    {  
       GameEvents.AnswerBuildEvent.RemoveListener (BuildItem);
		GameEvents.AnswerRemoveEvent.RemoveListener (OnRemove);	
    }
	
	public void OnPointerClick(PointerEventData eventData)
	{
	 	// Clicks do nothing until SetPermission has set a non-zero value.
	 	if (permission == 0||!isBuild) 
		{
			return;
		}
		if(buildCout >= maxBuildCount)
		{
			UpperLimitDialog.ShowDialog();
			return;
		}
		Vector2 localPoint;
		if(RectTransformUtility.ScreenPointToLocalPointInRectangle(rect, eventData.position, cameraMain, out localPoint))
		{
			// The marker is built by the event listener rather than here, so every subscriber to
			// AnswerBuildEvent reacts to the click.
			GameEvents.AnswerBuildEvent.Invoke(localPoint);
		}
		// Any open close-button popup is dismissed on each accepted click, even when the point
		// conversion fails.
		InteractionController.Hide();
	}

	void BuildItem(Vector2 anchoredPosition)
	{
		var answerEditor = Instantiate(correct, container);

		int id = 0;

		// Freed ids are reused first, lowest first. With 1, 2 and 3 built and 2 removed, the next
		// marker gets 2 and the one after gets 4.
		if (!GetAnswerId (out id))
		{
			id = ++answerId;
		}
		

		answerEditor.Init (id, container,
		                           anchoredPosition
		);
		answerEditor.SetImage (0f, Singleton<LoadAssetManager>.Instance.GetCorrectColor ());
		// OnRemove later destroys this stored RectTransform's game object, which takes the whole
		// marker with it.
		answers.Add(new AnswerItem(){id= id, rect = answerEditor.GetRectTransform()});
		buildCout ++;
        PlatformUtils.ReportEvent("online", "set_diff", "add");
	}

	public List<AnswerItem> getAnswers()
	{
		return answers;
	}

	public void SetPermission(int value)
	{
		permission = value;
	}

	void OnRemove(int id)
	{
		idleList.Add (id);

		var answer = answers.Find (p => p.id == id);

		Destroy (answer.rect.gameObject);

		answers.Remove (answer);

		buildCout--;

        PlatformUtils.ReportEvent("online", "set_diff", "remove");
	}

	

	bool GetAnswerId(out int id)
	{
		if (idleList.Count > 0)
		{
			id = idleList.Min ();
			idleList.Remove (id);
			return true;
		}
		id = 0;
		return false;
	}
}
