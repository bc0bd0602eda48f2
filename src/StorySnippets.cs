/*
 * Runs a chapter's story scene by loading the opening or ending prefab, fading in the scene
 * picture, then showing its storyboards in order. Each continue tap calls Show again on the
 * current storyboard until it reports it is done and is hidden. After the last one, the scene
 * either stops at once or opens the choices and waits for the Story2ChoiceEnd event. Each
 * storyboard also pans the scene picture to match its speaker.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class StorySnippets : MonoBehaviour
{
    public const float SCENE_MOVE_LENGHT = 160f;

    public Image background;
    public Image sceneImg;

    public Storyboard[] storyboards;
    public GameObject choices;
    public ChooseFeedBack chooseFeedBack;

    public GameObject tapToContinue;

    private int showIndex;
    private Storyboard currentStoryboard;

    private System.Action onComplete;

    private bool isPlayingOutAnim;

    public static bool Show(Transform parent, int chapter, int level, bool isEnd, System.Action onComplete = null)
    {
        var chapterData = LevelManager.Instance.GetChapter(chapter);
        if (chapterData.StoryId > 0)
        {
            // The suffix is added before formatting, so StoryId 12 with isEnd loads
            // "Prefabs/Story2/Story2_C012_End".
            var path = string.Format("Prefabs/Story2/Story2_C{0:000}" + (isEnd ? "_End" : string.Empty), chapterData.StoryId);
            var loadPrefab = Resources.Load<GameObject>(path);
            if (loadPrefab == null)
            {
                return false;
            }
            var snippets = Instantiate(loadPrefab, parent);
            var story = snippets.GetComponent<StorySnippets>();
            story.Play(onComplete);

            return true;
        }

        return false;
    }

    void Start()
    {
        // Paired with the removal in OnDestroy, so a destroyed scene is no longer stopped by a
        // later choice event.
        GameEvents.Story2ChoiceEnd.AddListener(OnEnd);
    }

    void OnDestroy()
    {
        GameEvents.Story2ChoiceEnd.RemoveListener(OnEnd);
    }

    public void Play(System.Action onComplete)
    {
        UnityUtil.SetAlpha(sceneImg, 0f);
        this.onComplete = onComplete;

        DOTween.Sequence().Append(sceneImg.DOFade(1f, 0.35f)).AppendCallback(()=> {
            ShowStoryboard();
        });
    }

    private void ShowStoryboard()
    {
        if (showIndex < storyboards.Length)
        {
            currentStoryboard = storyboards[showIndex];
            // This callback runs only when the storyboard has nothing left to show. It moves the
            // index on and chains the next storyboard after the hide finishes.
            currentStoryboard.Show(() =>
            {
                showIndex++;
                currentStoryboard.Hide(ShowStoryboard);
            });

            MoveSceneBg(currentStoryboard);
        }
        else
        {
            if (choices == null)
            {
                Stop();
            }
            else
            {
                choices.gameObject.SetActive(true);
                tapToContinue.gameObject.SetActive(false);
            }
        }
    }

    public void OnEnd()
    {
        Stop();
    }

    public void OnContinueClick()
    {
        ShowStoryboard();
    }

    /// <summary>
    /// Runs once. OpeningOutEvent and onComplete fire immediately, before the 0.8 s fade-out, and
    /// the object destroys itself when the fade ends.
    /// </summary>
    public void Stop()
    {
        if (isPlayingOutAnim)
        {
            return;
        }

        isPlayingOutAnim = true;

        GameEvents.OpeningOutEvent.Invoke();

        if (onComplete != null)
        {
            onComplete();
        }

        DOTween.Sequence().Append(CustomUtil.DoGroupFade(gameObject, 0f, 0.8f)).OnComplete(() =>
        {
            Destroy(gameObject);
        });
    }

    /// <summary>
    /// An aside recenters the picture, LeftToRight pans it to x 160 and RightToLeft to -160, each
    /// over the character slide time. Any other storyboard type leaves it where it is.
    /// </summary>
    private void MoveSceneBg(Storyboard storyboard)
    {
        if (storyboard is StoryAside)
        {
            AnimMoveSceneBg(0);
        }
        else if (storyboard is StoryCharacter)
        {
            var moveDirection = ((StoryCharacter)storyboard).GetMoveDirection();
            if (moveDirection == CharacterMoveDirection.LeftToRight)
            {
                AnimMoveSceneBg(SCENE_MOVE_LENGHT);
            }
            else if (moveDirection == CharacterMoveDirection.RightToLeft)
            {
                AnimMoveSceneBg(-SCENE_MOVE_LENGHT);
            }
        }
    }

    private void AnimMoveSceneBg(float posX)
    {
        sceneImg.GetComponent<RectTransform>().DOAnchorPosX(posX, StoryCharacter.CHARACTER_ANIM_MOVE_DURATION);
    }
}
