/*
 * Shows a character's lines one at a time in a speech box, with each Play taking the next line.
 * After a short scheduled delay the box fades in, grows to fit the text, then types the line out
 * one character per frame. Close shrinks the box to its minimum height and fades it out before
 * calling back.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class StoryDialog : MonoBehaviour
{
    private const float heightMin = 140f;
    private const float dialogTextPadding = 180f;
    private const float animDuration = 0.3f;

    public Text dialogTxt;
    public string[] lines;

    private RectTransform dialogBg;
    private RectTransform dialogTxtRectT;
    private int linesIndex;


    void Start()
    {
        dialogTxtRectT = dialogTxt.GetComponent<RectTransform>();
        dialogBg = GetComponent<RectTransform>();
        CustomUtil.SetGroupAlpha(dialogBg.gameObject, 0f);
        dialogBg.sizeDelta = new Vector2(dialogBg.sizeDelta.x, heightMin);
    }

    /// <summary>
    /// With three lines, successive calls give (true, 0), (true, 1), (true, 2), then (false, 3) on
    /// every later call; the index only ever moves forward.
    /// </summary>
    public void Play(out bool result, out int currentLine)
    {
        if (linesIndex < lines.Length)
        {
            StopAllCoroutines();
            var line = lines[linesIndex];

            dialogTxt.text = line;
            // The full line is set while invisible, and the box height is read from the text rect
            // later, inside the scheduled callback.
            UnityUtil.SetAlpha(dialogTxt, 0f);

            SetDialogHeight(line);

            currentLine = linesIndex;
            result = true;

            linesIndex++;
        }
        else
        {
            currentLine = linesIndex;
            result = false;
        }
    }

    public void SetDialogHeight(string line)
    {
        Timer.Schedule(0.05f, () =>
        {
            // The target height is the text rect's height plus 180, so 60 gives 240. Typing starts
            // only once both the fade and the resize finish.
            DOTween.Sequence()
                .Append(CustomUtil.DoGroupFade(dialogBg.gameObject, 1, 0.2f))
                .Append(dialogBg.DOSizeDelta(new Vector2(dialogBg.sizeDelta.x, dialogTxtRectT.sizeDelta.y + dialogTextPadding), animDuration).SetEase(Ease.OutBack))
                .OnComplete(() =>
                {
                    UnityUtil.SetAlpha(dialogTxt, 1f);
                    StartCoroutine(AnimText(line));
                });
        }, this);
    }

    IEnumerator AnimText(string line)
    {
        var i = 0;
        var str = string.Empty;
        while (i < line.Length)
        {
            str += line[i++];
            dialogTxt.text = str;
            yield return new WaitForEndOfFrame();
        }
    }
    public void Close(System.Action onComplete)
    {
        DOTween.Sequence()
                .Append(dialogBg.DOSizeDelta(new Vector2(dialogBg.sizeDelta.x, heightMin), animDuration).SetEase(Ease.OutBack))
                .Join(CustomUtil.DoGroupFade(dialogBg.gameObject, 0f, 0.2f))
                .OnComplete(() =>
                {
                    onComplete();
                });
    }
}
