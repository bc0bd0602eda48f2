/*
 * Shows a clue popup and removes it again. Collect loads the ClueCollection prefab from Resources,
 * instantiates it under the parent, stores the completion callback and calls ShowClue, which fills
 * in the character texture, clue sprite and text and then plays the show animation. The popup
 * hides itself 5 seconds later, or sooner on a tap or a game timeout event; isHiding lets only the
 * first of these run the hide sequence. HideAnim tweens everything out, destroys the GameObject
 * when the sequence ends, and fires onCompletion partway through the hide.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ClueCollection: MonoBehaviour
{
    [SerializeField]
    private CanvasGroup canvasGroup;
    [SerializeField]
    private RawImage characterImage;
    [SerializeField]
    private Image clueImage;
    [SerializeField]
    private Text title;
    [SerializeField]
    private Text clueText;
    /// <summary>
    /// Length of each tween stage: the show sequence has two appended stages (0.8 s in all), and
    /// the hide sequence ends at 0.6 s because the character tweens start at 0.2 s.
    /// </summary>
    private float animDuration = 0.4f;
    /// <summary>
    /// Set by the first HideAnim call; the timer, OnTap and OnTimeout can all call HideAnim, and
    /// later calls return at once.
    /// </summary>
    private bool isHiding;
    private System.Action onCompletion;

    public static void Collect(Transform parent, int storyId, Sprite clueSprite, Clue clue, System.Action completion)
    {
        var clueCollectionPrefab = Resources.Load<GameObject>("Prefabs/ClueCollection");
        clueCollectionPrefab = GameObject.Instantiate(clueCollectionPrefab, parent);
        var clueCollection = clueCollectionPrefab.GetComponent<ClueCollection>();
        // Only HideAnim reads this, so it is in place before any hide path can run.
        clueCollection.onCompletion = completion;
        clueCollection.ShowClue(storyId, clueSprite, clue.Text);
    }

    // Start is called before the first frame update
    
    void Start()
    {
        // Paired with the removal in OnDestroy, so a destroyed popup stops receiving the timeout
        // event.
        GameEvents.GameTimeoutEvent.AddListener(OnTimeout);
    }

    private void OnDestroy()
    {
        GameEvents.GameTimeoutEvent.RemoveListener(OnTimeout);
    }

    public void ShowClue(int storyId, Sprite clueSprite, string text)
    { 
        // A storyId of zero or less skips the character, and characterImage keeps whatever texture
        // the prefab holds.
        if (storyId > 0)
        {
            ShowClueCharacter(storyId);
        }
        clueImage.sprite = clueSprite;
        clueImage.SetNativeSize();
        clueText.text = string.IsNullOrEmpty(text) ? "Emmm..." : text;
        PlayAnim();
    }

    void ShowClueCharacter(int storyId)
    {
        var characterTex = MonoSingleton<StoryAssetsManager>.Instance.GetStoryClueCharacter(storyId);
        if (characterTex != null)
        {
            characterImage.texture = characterTex;
            characterImage.SetNativeSize();
        }
    }

    void PlayAnim()
    {
        // Start state for the tweens: character at a quarter of its size, clue image and title at
        // a fifth, and every element transparent. The clue text is only faded, never scaled.
        characterImage.transform.localScale = Vector2.one / 4;
        clueImage.transform.localScale = Vector2.one / 5;
        title.transform.localScale = Vector2.one / 5;
        characterImage.SetAlpha(0);
        clueImage.SetAlpha(0);
        title.SetAlpha(0);
        clueText.SetAlpha(0);
        canvasGroup.alpha = 0;
        // Stage one (0 to 0.4 s) grows and fades in the clue image, character and canvas group
        // together. Stage two (0.4 to 0.8 s) pops the title in with an OutBack overshoot and fades
        // in the text.
        DOTween.Sequence()
        .Append(clueImage.transform.DOScale(1, animDuration).SetEase(Ease.OutFlash))
       .Join(clueImage.DOFade(1, animDuration).SetEase(Ease.OutFlash))
       .Join(characterImage.transform.DOScale(1, animDuration))
       .Join(characterImage.DOFade(1, animDuration))
        .Join(canvasGroup.DOFade(1, animDuration))
       .Append(title.transform.DOScale(1, animDuration).SetEase(Ease.OutBack))
       .Join(title.DOFade(1, animDuration).SetEase(Ease.OutBack))
       .Join(clueText.DOFade(1, animDuration));

        // The 5 s auto-hide is counted from the start of the show animation, not from its end.
        Timer.Schedule(5, () =>
        {
            HideAnim();
        }, this);
    }

    void HideAnim()
    {
        if (isHiding)
            return;
        isHiding = true;
        // The title, text, clue image and canvas group shrink and fade over 0 to 0.4 s, and the
        // character over 0.2 to 0.6 s. The object is destroyed only after the whole sequence
        // completes.
        DOTween.Sequence()
        .Append(title.transform.DOScale(0, animDuration).SetEase(Ease.InBack))
       .Join(title.DOFade(0, animDuration).SetEase(Ease.InBack))
       .Join(clueText.DOFade(0, animDuration))
       .Join(clueImage.transform.DOScale(0, animDuration).SetEase(Ease.InBack))
       .Join(clueImage.DOFade(0, animDuration).SetEase(Ease.InBack))
       .Join(canvasGroup.DOFade(0, animDuration))
       .Insert(0.2f, characterImage.transform.DOScale(0, animDuration))
       .Insert(0.2f, characterImage.DOFade(0, animDuration))
       .OnComplete(() => {
           Destroy(gameObject);
       });

        if (onCompletion != null)
        { 
            // animDuration - 0.2 is 0.2 s, so the callback runs while the hide is still playing,
            // about 0.4 s before the Destroy.
            Timer.Schedule(animDuration - 0.2f, onCompletion, this);
        }
    }

    public void OnTap()
    {
        HideAnim();
    }

    void OnTimeout()
    {
        HideAnim();
    }
}
