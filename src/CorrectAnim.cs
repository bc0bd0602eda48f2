/*
 * Animates an Image's fill from empty to full whenever Play is called. Each frame it adds
 * sin(timeCounter) to the fill until the fill reaches 1; Stop jumps straight to full.
 */
using UnityEngine;
using UnityEngine.UI;

public class CorrectAnim : MonoBehaviour
{
    private Image circleImg;

    private bool isStart;

    private float timeCounter;

    public float speed = 1;

    // Use this for initialization
    private void Start()
    {
        circleImg = GetComponent<Image>();
        Play();
    }

    // Update is called once per frame
    private void Update()
    {
        // Advances even while idle; Play resets it, so each fill starts slowly and speeds up.
        timeCounter += Time.deltaTime*speed;
        if (isStart)
        {
            // At 60 fps with speed 1, the first frame adds about sin(0.017) ≈ 0.017, and each
            // later step is larger. Unity clamps fillAmount to 0..1.
            circleImg.fillAmount += Mathf.Sin(timeCounter);
            if (circleImg.fillAmount >= 1)
            {
                isStart = false;
            }
        }
    }

    public void Play()
    {
        circleImg.fillAmount = 0;
        timeCounter = 0;
        isStart = true;
    }

    public void Stop()
    {
        circleImg.fillAmount = 1;
        isStart = false;
    }
}
