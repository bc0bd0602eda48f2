/*
 * On start, plays the correct-answer effect: it sounds the right cue and fades the light in over
 * one second, holds it for half a second and fades it out. Meanwhile Update fills the circle image
 * until it is full.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class NewModeCorrectAnim : MonoBehaviour 
{
    public Image circleImg;
    bool isStart = false;
    float timeCounter = 0;
    public float speed = 1;
    public Image light;

	void Start () 
    {
        Play();
        SoundManager.RightSound();
        Sequence sequence = DOTween.Sequence();
        sequence.Append(light.DOFade(1f, 1f)).AppendInterval(0.5f).Append(light.DOFade(0, 0.1f));
	}
	
	void Update () 
    {
        timeCounter += Time.deltaTime * speed;
        if(isStart)
        {
            // Each frame adds the sine of the scaled elapsed time, so the size of each step
            // follows timeCounter. Filling stops once fillAmount reaches 1.
            circleImg.fillAmount += Mathf.Sin(timeCounter);
            if(circleImg.fillAmount >= 1)
            {
                isStart = false;
            }
        }
	}
    public void Play()
    {
        circleImg.fillAmount = 0f;
        isStart = true;
    }
    public void Stop()
    {
        circleImg.fillAmount = 1;
        isStart = false;
    }
}
