/*
 * Runs a two-phase memory level. StartNewGameSession instantiates a NewModePictureArea and seeds
 * the timer with the level's story duration. StartGame sets isBegin after a delay, so Update
 * counts that story phase down without raising events. When it ends, the picture switches to the
 * question, and after a further delay a 30-tick answer phase starts with the clock animation,
 * countdown events and a fail event on time-out. Hints zoom the picture to the first unmatched
 * answer.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class GameMemoryMode : GameBaseMode
{
    public Text timeText;
    public Text topText;
    public RectTransform upContainer;

    NewModePictureArea pictureArea;

    float timeToAdd;

    int leftTime;

    static int ANSWER_TIME = 30;

    public Image clock;
    public Sprite clockInit;
    public Sprite clockStart;

    bool isBegin;

    bool isBeginFinish;

    bool first;

    Sequence clockSequence;

    private void Start()
    {
        float baseWidth = (float)1080; // longer dim
        float baseHeight = (float)1476;
        float extendHeight = (float)Screen.width * 206f/1080; //height of extend content

        float destLong = baseWidth;
        float destHeight = baseHeight + extendHeight * 2;

        if ((float)Screen.height / (float)Screen.width < destHeight / destLong)
        {
            float scale = destLong / destHeight * Screen.height / Screen.width;
            transform.localScale = Vector3.one * scale;
        }

        GameEvents.ImageScaleEvent.AddListener(HandleImageScaleChange);
    }

    private void OnDestroy()
    {
        GameEvents.ImageScaleEvent.RemoveListener(HandleImageScaleChange);
        clockSequence.Kill();
    }

    // Update is called once per frame
    void Update()
    {
        // Story phase: ticks once per accumulated second but raises no events.
        if (isBegin)
        {
            timeToAdd += Time.deltaTime;
            if (timeToAdd >= 1f)
            {
                timeToAdd -= 1f;
                leftTime--;
                timeText.text = leftTime.ToString();
                if (leftTime <= 0)
                {
                    // The timer text is preset to the answer time while the 4-second delay runs,
                    // and the three flags set in the callback start the answer phase below.
                    isBegin = false;
                    timeText.text = ANSWER_TIME.ToString();
                    topText.text = GameSession.RawLevel.LevelInfo.Question;
                    pictureArea.SwitchToQuestion();

                    Timer.Schedule(4, () =>
                    {
                        isBeginFinish = true;
                        isCountingDown = true;
                        first = true;
                    }, this);
                }
            }
        }

        if (isBeginFinish && isCountingDown)
        {
            // first makes this setup run once. It resets leftTime to 30 and plays the same clock
            // entrance as the find mode: slide in to x 380, start sprite at 0.8, move to x 500 at
            // 0.92, then loop between y 732 and 716 from 1.12.
            if (first)
            {
                clock.gameObject.SetActive(true);
                leftTime = ANSWER_TIME;
                timeToAdd = 0;
                clock.rectTransform.DOAnchorPosX(380, 0.6f).SetEase(Ease.OutBack);
                first = false;
                Timer.Schedule(0.8f, () => {
                    clock.sprite = clockStart;
                    Timer.Schedule(0.1f, () => {
                        clock.sprite = clockInit;
                    }, this);

                    Timer.Schedule(0.12f, () => {
                        clock.rectTransform.DOAnchorPosX(500, 0.3f);
                    }, this);
                }, this);

                Timer.Schedule(1.12f, () => {
                    clockSequence = DOTween.Sequence();
                    clockSequence.Append(clock.rectTransform.DOAnchorPosY(732, 1.0f)).Append(clock.rectTransform.DOAnchorPosY(716, 1.5f)).AppendInterval(1f)
                        .SetLoops(-1);
                }, this);
            }

            timeToAdd += Time.deltaTime;
            if (timeToAdd >= 1f)
            {
                timeToAdd -= 1f;
                leftTime--;
                timeText.text = leftTime.ToString();

                GameEvents.GameCountDownEvent.Invoke(leftTime);

                // Unlike the find mode, time-out here leaves the clock visible and the timer text
                // at 0.
                if (leftTime <= 0)
                {
                    GameEvents.GameFailEvent.Invoke();   
                    isCountingDown = false;
                    clockSequence.Kill();
                }
            }
        }

    }

    public override void StartNewGameSession(NewModeGameSession session)
    {
        pictureArea = Instantiate(session.RawLevel.PicturePrefab, upContainer) as NewModePictureArea;
        pictureArea.SetAnswers(session.RawLevel.Id, session.Answers, session.RawLevel.LevelInfo.Answer);
        topText.text = session.RawLevel.LevelInfo.Question;
        leftTime = session.RawLevel.LevelInfo.StoryDuration;
        timeText.text = leftTime.ToString();
    }

    public override void StartGame()
    {
        Timer.Schedule(0.5f, () =>
        {
            isBegin = true;
        }, this);
    }

    private void HandleImageScaleChange(float scale)
    {
    }

    public void ResetPictureZoom()
    {
        pictureArea.ZoomOut();
    }

    public override NewModeAnswerPosition ShowHint()
    {
        NewModePictureAnswer answer = null;
        int i = 0;
        // i becomes the 1-based index of the first unmatched answer, and null is returned when all
        // are matched. The returned position is the one ZoomIn gives, not the raw answer position.
        foreach (var item in GameSession.Answers)
        {
            i++;
            if (!item.Matched)
            {
                answer = item;
                break;
            }
        }
        if(answer == null)
        {
            return null;
        }

        Vector3 pos = pictureArea.ZoomIn(answer.Position);
        pictureArea.ShowHint(answer.Position);
        return new NewModeAnswerPosition(pos, i);
    }

    public override void HideHint()
    {
        pictureArea.HideHintMagnifier();
    }

    public override void BlockClick(bool isBlock)
    {
        // Before the answer phase, blocking leaves the countdown flag alone, so the story timer,
        // which runs on isBegin, keeps going.
        if(isBeginFinish)
        {
            // After a time-out leftTime is 0, so unblocking does not restart the countdown.
            isCountingDown = !isBlock && leftTime > 0;
        }
        isClickBlocked = isBlock;
        pictureArea.BlockClick(isBlock);
    }
}
