/*
 * Animates an Image fill toward a target value: Init shows the starting ratio at once, SetProgress
 * sets a new target, and Update raises the current value by one unit per second until it reaches
 * or passes the target.
 */
using UnityEngine;
using UnityEngine.UI;

public class DailyTaskProgress : MonoBehaviour {

	public Image progressImage;

	public Text taskNameTxt;

	private float maxProgress;

	private float currentProgress;

	private float targetProgress;
	// Use this for initialization
	public void Init (float maxProgress, float currentProgress) {
		this.maxProgress = maxProgress;
		this.currentProgress = currentProgress;
        this.targetProgress = currentProgress;
		fill();
	}
	
	// Update is called once per frame
	void Update () {
		if(currentProgress>=targetProgress){
			return;
		}
		// With max 10, current 1 and target 7, the bar fills from 0.1 to about 0.7 over roughly
		// six seconds.
		currentProgress+=Time.deltaTime;
		fill();
	}

	void fill (){
		progressImage.fillAmount = currentProgress / maxProgress;
	}

    public void SetProgress(int progress)
    {
        targetProgress = progress;
    }
}
