/*
 * Runs a timed find level. StartNewGameSession instantiates the level prefab as either a
 * PictureFindArea or a NewModeChoiceArea and sets a 30-tick timer. StartGame enables the countdown
 * after a delay, and Update animates the clock and decrements the timer once per accumulated
 * second, raising countdown and fail events. BlockClick pauses the countdown and passes the block
 * on to the picture area, and ShowHint targets the first unmatched answer.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class GameFindMode : GameBaseMode
{
    public Text timeText;
    public Text topText;

    public RectTransform pictureContainer;

    PictureFindArea pictureArea;

    NewModeChoiceArea choiceArea;

    float timeToAdd;

    int leftTime;

    static int ANSWER_TIME = 30;

    public Image clock;
    public Sprite clockInit;
    public Sprite clockStart;
    bool isBegin;

    bool first;

    Sequence clockSequence;

    /// <summary>
    /// Shrinks the mode when the screen is wider than the 1080 by 1476 layout plus two extend
    /// strips. On a 1080x1620 screen each strip is 206, so the target ratio is 1888/1080 ≈ 1.75.
    /// The screen ratio of 1.5 is smaller, so the scale becomes 1080/1888 × 1620/1080 ≈ 0.86.
    /// </summary>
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
    }

    private void OnDestroy()
    {
        clockSequence.Kill();
    }

    // Update is called once per frame
    void Update()
    {
        if (isCountingDown)
        {
            // Runs once per instance, on the first counting frame. The clock slides in to x 380,
            // shows the start sprite at 0.8 and switches back at 0.9, moves to x 500 at 0.92, and
            // from 1.12 bobs between y 732 and 716 forever.
            if(!isBegin)
            {
                clock.gameObject.SetActive(true);
                timeToAdd = 0;
                clock.rectTransform.DOAnchorPosX(380, 0.6f).SetEase(Ease.OutBack);
                isBegin = true;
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
                // Subtracting instead of zeroing keeps the remainder, so 1.03 seconds leaves 0.03
                // toward the next tick; at most one tick happens per frame.
                timeToAdd -= 1f;
                leftTime--;
                timeText.text = leftTime.ToString();

                GameEvents.GameCountDownEvent.Invoke(leftTime);

                // On time-out it hides the clock, stops its loop, clears the timer text and
                // restores the question before raising the fail event.
                if (leftTime <= 0)
                {
                    clock.gameObject.SetActive(false);
                    clockSequence.Kill();
                    isCountingDown = false;
                    timeText.text = string.Empty;
                    topText.text = GameSession.RawLevel.LevelInfo.Question;
                    GameEvents.GameFailEvent.Invoke();
                }
            }
        }
    }

    public override void StartNewGameSession(NewModeGameSession session)
    {
        var map = Instantiate(session.RawLevel.PicturePrefab, pictureContainer);
        pictureArea = map.GetComponent<PictureFindArea>();
        // A prefab without a PictureFindArea is destroyed and instantiated again as a
        // NewModeChoiceArea; if that cast also gives null, no text or timer is set.
        if (pictureArea == null)
        {
            Destroy(map.gameObject);
            choiceArea = Instantiate(session.RawLevel.PicturePrefab, pictureContainer) as NewModeChoiceArea;
            if (choiceArea != null)
            {
                choiceArea.SetAnswers(session.RawLevel.Id, session.Answers);
                topText.text = session.RawLevel.LevelInfo.Question;
                leftTime =  ANSWER_TIME;
                timeText.text = leftTime.ToString();
            }
            return;
        }

        pictureArea.SetAnswers(session.RawLevel.Id, session.Answers);
        topText.text = session.RawLevel.LevelInfo.Question;
        leftTime =  ANSWER_TIME;
        timeText.text = leftTime.ToString();
    }

    public override void StartGame()
    {
        Timer.Schedule(0.5f, () =>
        {
            isCountingDown = true;
        }, this);
    }

    public override NewModeAnswerPosition ShowHint()
    {
        NewModePictureAnswer answer = null;
        // i ends as the 1-based position of the first unmatched answer, for example 3 when the
        // first two are matched; choice-area levels get no hint.
        int i = 0;
        foreach (var item in GameSession.Answers)
        {
            i++;
            if (!item.Matched)
            {
                answer = item;
                break;
            }
        }
        if(answer == null || pictureArea == null)
        {
            return null;
        }
        HintMagnifier magnifier = null;
        magnifier = pictureArea.ShowHint(answer.Position);
        Vector3 pos = magnifier.transform.position;
        return new NewModeAnswerPosition(pos, i);
    }

    public override void HideHint()
    {
        if (pictureArea != null)
        {
            pictureArea.HideHintMagnifier();
        }
    }

    public override void BlockClick(bool isBlock)
    {
        // Unblocking resumes the countdown only while time remains, so a timed-out game stays
        // stopped.
        isCountingDown = !isBlock && leftTime > 0;
        isClickBlocked = isBlock;
        if (pictureArea != null)
        {
            pictureArea.BlockClick(isBlock);
        }
    }
}
