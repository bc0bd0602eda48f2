/*
 * Plays a chapter's opening story screen. The static Show loads a prefab chosen by the chapter's
 * story id, instantiates it, and fills the title and description before Start runs. Start then
 * fades in the scene image and shows each character in turn, and only after the last one slides
 * the title down and opens the dialog. Skip input alternates between fast-forwarding running
 * tweens and the exit. The exit raises OpeningOutEvent, closes the dialog and title, sends the
 * characters off, fades the object out, destroys it and finally calls the stored completion
 * callback.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;

public class Opening : MonoBehaviour
{
    public Image background;
    public Image sceneImg;
    public RectTransform titleRectT;
    public Text title;
    public OpeningCharacter[] characters;
    public RectTransform dialog;
    public Text dialogTxt;
    public GameObject telescopePrefab;

    private float titleInitPosY;

    private int showCharacterIndex = -1;

    private OpeningCharacter currentCharacter;
    private ChapterInfo chapterInfo;
    private Action onComplete;

    private bool isPlayingOutAnim;
    private bool isSkiped;
    private bool isComplete;

    /// <summary>
    /// Starts at 1, so the first OnSkip makes it 2 (even) and completes all tweens; the second
    /// makes it 3 (odd) and starts the exit; later calls keep alternating.
    /// </summary>
    private int clickCount = 1;

    /// <summary>
    /// show opening
    /// </summary>
    /// <returns>is existence</returns>
    public static bool Show(Transform parent, int chapter, int level, Action onComplete)
    {
        var chapterInfo = LevelManager.Instance.GetChapter(chapter);

        // A chapter with no description has no opening, and false tells the caller nothing is
        // shown.
        if (!string.IsNullOrEmpty(chapterInfo.Description))
        {
            // The story id is zero-padded to three digits, e.g. id 7 loads Prefabs/Opening/C007; a
            // missing prefab also returns false.
            var openingPrefab = Resources.Load<GameObject>(string.Format("Prefabs/Opening/C{0:000}", chapterInfo.StoryId));
            if(openingPrefab == null)
            {
                return false;
            }
            openingPrefab = Instantiate(openingPrefab, parent);
            var opening = openingPrefab.GetComponent<Opening>();
            return opening.Show(chapterInfo, level, onComplete);
        }

        return false;
    }

    void Start()
    {
        // Records the title's designed Y before PlayAnim moves it away; DialogAnim slides it back
        // to this value.
        titleInitPosY = titleRectT.anchoredPosition.y;
        PlayAnim();

        if (telescopePrefab)
        {
            OpeningTelescope.Show(telescopePrefab, () =>
            {
            });
        }
    }

    public bool Show(ChapterInfo chapterInfo, int level, Action onComplete)
    {
        this.chapterInfo = chapterInfo;
        this.onComplete = onComplete;

        title.text = chapterInfo.Title;
        dialogTxt.text = chapterInfo.Description;
        return true;
    }

    private void PlayAnim()
    {
        UnityUtil.SetAlpha(sceneImg, 0);
        // Offsets the title vertically by its own height so it can slide back in later.
        titleRectT.anchoredPosition = new Vector2(titleRectT.anchoredPosition.x,
            titleRectT.sizeDelta.y);

        var dialogTxtRectT = dialogTxt.GetComponent<RectTransform>();
        var dialogTextPadding = 210f;
        // After 0.1 s the dialog's height is set to the text's current height plus 210 units of
        // padding.
        Timer.Schedule(0.1f, () =>
        {
            dialog.sizeDelta = new Vector2(dialog.sizeDelta.x, dialogTxtRectT.sizeDelta.y + dialogTextPadding);
        }, this);
        // Collapses the dialog vertically; DialogAnim scales it back to 1.
        dialog.localScale = new Vector2(dialog.localScale.x, 0);

        DOTween.Sequence().Append(sceneImg.DOFade(1, .35f))
        .AppendCallback(() =>
        {
            ShowCharacters(DialogAnim);
        });
    }

    private void DialogAnim()
    {
        
        DOTween.Sequence()
            .Append(titleRectT
                .DOAnchorPosY(titleInitPosY, .3f)
                .SetEase(Ease.OutBack))
            .Append(dialog
                .DOScaleY(1, .25f)
                .SetEase(Ease.OutCubic))
            .OnComplete(() =>
            {
                // DOTween.timeScale is global, so this resets the speed of every tween in the
                // game, not just this screen's.
                DOTween.timeScale = 1f;
                isComplete = true;
            });
    }

    private void PlayOutAnim()
    {
        // Guards against a second exit sequence, e.g. from repeated skip clicks.
        if (isPlayingOutAnim){
            return;
        }
        isPlayingOutAnim = true;

        GameEvents.OpeningOutEvent.Invoke();

        DOTween.Sequence()
            .Append(dialog
                .DOScaleY(0, .25f)
                .SetEase(Ease.InCubic))
            .AppendInterval(.1f)
            .Append(titleRectT
                .DOAnchorPosY(titleRectT.rect.height, .3f)
                .SetEase(Ease.Flash)
                .SetEase(Ease.InBack))
            .AppendCallback(HideCharacters)
            .AppendInterval(.65f)
            .Append(gameObject.DoGroupFade(0, .8f))
            .OnComplete(() =>
            {
                // Unity destroys the object at the end of the frame, so the callback below still
                // runs.
                Destroy(gameObject);
                if (onComplete != null)
                {
                    onComplete();
                }
            });
    }

    public void OnSkip()
    {
        if (++clickCount % 2 == 0)
        {
            // Passing true fires the completion callbacks of every active tween in the game while
            // jumping them to their end.
            DOTween.CompleteAll(true);
        }
        else
        {
            PlayOutAnim();
        }
    }

    /// <summary>
    /// Shows characters one at a time: each character's completion calls back in here. The index
    /// starts at -1, so the first call shows character 0. After the last character, onComplete
    /// (DialogAnim) runs; with an empty array it runs immediately.
    /// </summary>
    private void ShowCharacters(Action onComplete)
    {
        if (isSkiped)
        {
            return;
        }
        showCharacterIndex++;
        if (showCharacterIndex < characters.Length)
        {
            currentCharacter = characters[showCharacterIndex];
            currentCharacter.Show(showCharacterIndex, () =>
            {
                ShowCharacters(onComplete);
            });
        }
        else if (onComplete != null)
        {
            onComplete();
        }
    }

    private void HideCharacters()
    {
        foreach (var character in characters)
        {
            // No callback is passed; characters already leaving, such as auto-moved ones, return
            // early through their own guard.
            character.PlayOutAnim(null);
        }
    }
}
