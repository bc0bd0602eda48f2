/*
 * Hint button display and attention animation. Update polls the free hint count each frame and
 * shows a numbered badge when it is above 0, otherwise a video icon. If the count drops from 1 to
 * 0, the early return keeps lastFreeHintCount at 1, so the display is left unchanged for as long
 * as the count stays 0. PlayAnim builds one looping sequence, and the seq field doubles as a
 * running flag that StopAnim clears.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class HintButton : MonoBehaviour
{
    [SerializeField] public Image hintImage;

    [SerializeField] private Image light;
    
    [SerializeField] private Image freeHint;

    [SerializeField] private Text freeHintText;

    [SerializeField] private Image videoImage;
    
    /// <summary>
    /// Non-null while the attention loop runs; it stops PlayAnim from stacking a second loop.
    /// </summary>
    Sequence seq;

    int lastFreeHintCount = 0;

    // Use this for initialization
    void Start()
    {
        light.gameObject.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
        var freeHintCount = UserStrategy.GetFreeHint();
        if (lastFreeHintCount == 1 && freeHintCount == 0)
        {
            return;
        }
        
        lastFreeHintCount = freeHintCount;

        if (freeHintCount > 0)
        {
            freeHint.gameObject.SetActive(true);
            freeHintText.text = freeHintCount.ToString();
            videoImage.gameObject.SetActive(false);
        }
        else
        {
            freeHint.gameObject.SetActive(false);
            videoImage.gameObject.SetActive(true);
        }
    }

    public void PlayAnim()
    {
        if (seq != null)
            return;

        light.gameObject.SetActive(true);

        light.SetAlpha(0);
        
        // Two blinks of the light take 3.6 s in all: fade in 0.6, hold 0.5, fade out 0.6, gap 0.2,
        // then the same again without the gap.
        Sequence seq1 = DOTween.Sequence();
        seq1.Append(light.DOFade(1, 0.6f));
        seq1.AppendInterval(0.5f);
        seq1.Append(light.DOFade(0, 0.6f));
        seq1.AppendInterval(0.2f);
        seq1.Append(light.DOFade(1, 0.6f));
        seq1.AppendInterval(0.5f);
        seq1.Append(light.DOFade(0, 0.6f));

        // Wobble with shrinking angles (30, -24, 18, -12, 0) at 0.1 s each, 0.5 s in total.
        Sequence seq2 = DOTween.Sequence();
        seq2.Append(hintImage.transform.DOLocalRotate(new Vector3(0, 0, 30), 0.1f));
        seq2.Append(hintImage.transform.DOLocalRotate(new Vector3(0, 0, -24), 0.1f));
        seq2.Append(hintImage.transform.DOLocalRotate(new Vector3(0, 0, 18), 0.1f));
        seq2.Append(hintImage.transform.DOLocalRotate(new Vector3(0, 0, -12), 0.1f));
        seq2.Append(hintImage.transform.DOLocalRotate(new Vector3(0, 0, 0), 0.1f));

        // One loop lasts 3.6 + 0.5 + 0.5 + 1 = 5.6 s. SetLoops(-1) repeats it until killed, and
        // SetUpdate(true) makes it ignore Time.timeScale.
        seq = DOTween.Sequence();
        seq.Append(seq1);
        seq.AppendInterval(0.5f);
        seq.Append(seq2);
        seq.AppendInterval(1);
        seq.SetLoops(-1);
        seq.SetUpdate(true);
    }

    public void StopAnim()
    {
        if (seq != null)
        {
            seq.Kill();
            // The light is hidden and seq cleared, so a later PlayAnim call builds a fresh loop.
            light.gameObject.SetActive(false);
            seq = null;
        }
    }
}
