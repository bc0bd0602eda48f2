/*
 * Makes tappable scene objects work as clues. A tap reaches OnMouseDownHandler, which records the
 * object's tag and calls OnClicked. Each click advances a status counter toward endStatus, either
 * wrapping back to 0 or holding at endStatus, and ClickAnim plays the matching animation. When a
 * target clue reaches endStatus, it spawns a card that shows the clue sprite, raises FindClueEvent
 * with clueId and then ignores further clicks. Subclasses override LaunchAnim, ClickAnim and
 * StartOtherClueAnim, and RequestOtherClueAnim lets one clue start the animation of its linked
 * otherClue.
 */
using DG.Tweening;
using UnityEngine;

public class BaseClue: MonoBehaviour, IMouseDownHandler
{
    public int clueId;
    public bool isTarget = false;
    public GameObject correctPrefab;
    public Transform correctAnchor;
    public Transform gameContainer;
    /// <summary>
    /// Counts clicks from 0 and is compared against endStatus, the status at which the clue is
    /// finished.
    /// </summary>
    protected int currentStatus = 0;
    public int endStatus = 1;
    public bool isStatusLoop = false;
    protected Animator _animator = null;
    protected Sequence _seq = null;
    public bool isClickable = true;
    public BaseClue otherClue;

    protected virtual void Awake()
    {
        _animator = GetComponent<Animator>();
    }

    protected virtual void Start()
    {
        // LaunchAnim runs once in Start, after Awake has cached the Animator, so overrides can use
        // _animator.
        LaunchAnim();
    }

    public virtual void StartOtherClueAnim()
    {

    }

    /// <summary>
    /// 点击线索影响其他线索
    /// </summary>
    public void RequestOtherClueAnim()
    {
        if(otherClue)
        {
            otherClue.StartOtherClueAnim();
        }
    }

    public void OnClicked()
    {
        if (!isClickable)
        {
            return;
        }

        // Example with endStatus 1 and no loop: the first click gives 1, which equals endStatus,
        // so ClickAnim(true) runs. A later click gives 2, which is held back to 1. With looping, 1
        // plays ClickAnim(false), and the next click gives 2, which wraps to 0.
        currentStatus++;
        if (currentStatus > endStatus)
        {
            currentStatus = isStatusLoop ? 0 : endStatus;
        }
        // Looping clues never send the end trigger; they always pass their status number to
        // ClickAnim(false).
        if (!isStatusLoop && currentStatus == endStatus)
        {
            ClickAnim(true);
        }
        else
        {
            ClickAnim(false);
        }
        // Setting isClickable to false at the end makes later clicks return early, so the card and
        // the event fire only once per clue.
        if (currentStatus == endStatus && isTarget)
        {
            // The card is parented to gameContainer when it is set, and otherwise to the clue
            // itself.
            GameObject go = Instantiate(correctPrefab, gameContainer ? gameContainer : this.transform);
            go.transform.position =  correctAnchor ? correctAnchor.position : this.transform.position;
            CorrectChristmas correct = go.GetComponent<CorrectChristmas>();
            if(correct)
            {
                //找线索
                SpriteRenderer clue = transform.GetComponent<SpriteRenderer>();
                // Without a SpriteRenderer on the clue, the sprite is loaded from Resources by the
                // current level and clueId.
                if (null == clue)
                {
                    correct.SetClue(ChristmasClue.GetClueSprite(clueId));
                }
                else
                {
                    correct.SetClue(clue.sprite);
                }
            }
            GameEvents.FindClueEvent.Invoke(clueId);
            isClickable = false;
        }
    }

    public virtual void LaunchAnim()
    {

    }

    public virtual void ClickAnim(bool isEnd)
    {
        if (_animator)
        {
            if(isEnd)
            {
                _animator.SetTrigger("isEnd");
            }else
            {
                _animator.SetInteger("ClueStatus", currentStatus);
            }
        }
    }

    public void OnMouseDownHandler()
    {
        // ClickedTag is set before OnClicked, so it updates even when the clue no longer accepts
        // clicks.
        ChristmasController.ClickedTag = this.gameObject.tag;
        OnClicked();
    }
}
