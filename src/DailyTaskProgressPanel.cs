/*
 * Sizes three task progress bars to a third of the screen width each and starts them at fixed
 * values out of 10. Three seconds later it gives each bar a new target, and the bar animates
 * toward it.
 */
using UnityEngine;

public class DailyTaskProgressPanel : MonoBehaviour {

	public DailyTaskProgress diffProgress;

	public DailyTaskProgress noneHintProgress;

	public DailyTaskProgress medalProgress;

	

	// Use this for initialization
	void Start () {
		SetWidth ();
        diffProgress.Init(10, 1);
        noneHintProgress.Init(10, 5);
        medalProgress.Init(10, 7);
		// The new targets 7, 6 and 10 make the bars climb from their starting 1, 5 and 7.
		Timer.Schedule(3f, ()=>{
			diffProgress.SetProgress(7);
			noneHintProgress.SetProgress(6);
			medalProgress.SetProgress(10);
			return;
		}, this);
	}
	
	void SetWidth () {
		// On a 1080-pixel-wide screen each bar becomes 360 wide, and each height keeps its
		// existing sizeDelta.y.
		float width = Screen.width / 3f;
		RectTransform diffRectTransform = diffProgress.GetComponent<RectTransform>();
		diffRectTransform.sizeDelta = new Vector2(width, diffRectTransform.sizeDelta.y);
		RectTransform noneHintRectTransform = noneHintProgress.GetComponent<RectTransform>();
		noneHintRectTransform.sizeDelta = new Vector2(width, noneHintRectTransform.sizeDelta.y);
		RectTransform medalRectTransform = medalProgress.GetComponent<RectTransform>();
		medalRectTransform.sizeDelta = new Vector2(width, medalRectTransform.sizeDelta.y);
	}
}
