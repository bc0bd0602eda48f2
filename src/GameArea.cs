/*
 * Shows a level's picture twice, in upper and lower containers, and drives tutorial guides and
 * hints on both. SetGameSession must run first, because it creates both picture areas and the
 * answer list used to place guides. ShowGuide moves through steps: a tap hand on both pictures,
 * then a pinch guide on the lower one. An image-scale event swaps the pinch guide for a hand
 * guide, and later steps clear both. Hints target the first unmatched answer.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class GameArea : MonoBehaviour
{
    public RectTransform upContainer;
    public RectTransform downContainer;
    public HandGuide handGuidePrefab;
    public RectTransform pinchGuidePrefab;

    protected PictureArea upArea;
    protected PictureArea downArea;
    protected GameSession gameSession;

    protected List<PictureAnswer> guideHandPos;

    private GameObject upHandObject;
    private GameObject downHandObject;
    private GameObject pinchObject;

    private int guideStep = -1;

    private void Start()
    {
        // The design is 1080 × 1476, with 206-unit bands above and below scaled to the screen
        // width. When the remaining area is relatively shorter than the design, the whole area
        // shrinks. Example: a 1080 × 1800 screen leaves 1388, a ratio of 1.285 under 1.367, so the
        // scale is about 0.94.
        float designWidth = 1080f;
        float designHeight = 1476f;
        float adapterHeight = 206f;

        float curWidth = UnityEngine.Screen.width;
        float adapterSpace = adapterHeight * curWidth / designWidth;
        float curHeight = UnityEngine.Screen.height - adapterSpace * 2;
        float scalRadio = curHeight / curWidth;
        float designRadio = designHeight / designWidth;
        if (scalRadio < designRadio)
        {
            float scale = designWidth / designHeight * (curHeight / curWidth);
            transform.localScale = Vector3.one * scale;
        }

        GameEvents.ImageScaleEvent.AddListener(HandleImageScaleChange);
    }

    private void OnDestroy()
    {
        GameEvents.ImageScaleEvent.RemoveListener(HandleImageScaleChange);
    }

    virtual public void SetGameSession(GameSession session)
    {
        gameSession = session;
        upArea = Instantiate<PictureArea>(session.RawLevel.PicturePrefab, upContainer);
        downArea = Instantiate<PictureArea>(session.RawLevel.PicturePrefab, downContainer);
        // Both areas get the same seed so whatever they randomise matches; they differ only in the
        // last flag passed.
        int randomSeed = Random.Range(0, 65536);
        upArea.SetAnswers(gameSession.RawLevel.Id, gameSession.Answers, randomSeed, false);
        downArea.SetAnswers(gameSession.RawLevel.Id, gameSession.Answers, randomSeed, true);

        // A separate list, so guide bookkeeping can drop answers without touching the session's
        // array.
        guideHandPos = gameSession.Answers.ToList();
    }

    public void ShowGuide(int step, PictureAnswer matchedAnswer)
    {
        if (matchedAnswer != null)
        {
            // Matched answers leave the guide list even when no guide step follows.
            guideHandPos.Remove(matchedAnswer);
        }

        // Steps of zero or below leave guideStep and any shown guide unchanged.
        if (step <= 0)
        {
            return;
        }

        guideStep = step;
        if (step == 1)
        {
            // hand guide
            PictureAnswer answer = null;
            // Prefers the third remaining answer; with two or fewer left, ShowHandGuide picks one
            // at random.
            if (guideHandPos.Count > 2)
            {
                answer = guideHandPos[2];
            }
            this.ShowHandGuide(answer);
        }
        else
        {
            this.RemoveHandGuide();
            if (step == 2)
            {
                // pinch guide
                PictureAnswer answer = null;
                if (guideHandPos.Count > 2)
                {
                    answer = guideHandPos[2];
                }
                this.ShowPinchGuide(answer);
            }
            else
            {
                // Any step past 2 clears both guides.
                this.RemovePinchGuide();
            }
        }
    }

    void ShowHandGuide(PictureAnswer answer)
    {
        if (answer == null)
        {
            int index = Random.Range(0, guideHandPos.Count);
            answer = guideHandPos[index];
        }
        ShowHandGuide(answer.Position);
    }

    void ShowHandGuide(Vector2 anchoredPosition)
    {
        HandGuide upGuide = Instantiate(handGuidePrefab, upArea.transform);
        upGuide.GetComponent<RectTransform>().anchoredPosition = anchoredPosition;
        // The upper copy has its hand hidden, so only the lower copy shows the hand.
        upGuide.SetHandActive(false);
        this.upHandObject = upGuide.gameObject;

        HandGuide downGuide = Instantiate(handGuidePrefab, downArea.transform);
        downGuide.GetComponent<RectTransform>().anchoredPosition = anchoredPosition;
        this.downHandObject = downGuide.gameObject;
    }

    void RemoveHandGuide()
    {
        if (this.upHandObject != null)
        {
            Destroy(this.upHandObject);
            this.upHandObject = null;
        }
        if (this.downHandObject != null)
        {
            Destroy(this.downHandObject);
            this.downHandObject = null;
        }
    }

    void ShowPinchGuide(PictureAnswer answer)
    {
        RectTransform guide = Instantiate(pinchGuidePrefab, downArea.transform);
        if (answer == null)
        {
            int index = Random.Range(0, guideHandPos.Count);
            answer = guideHandPos[index];
        }
        guide.anchoredPosition = answer.Position;

        this.pinchObject = guide.gameObject;
    }

    void RemovePinchGuide()
    {
        if (this.pinchObject != null)
        {
            Destroy(this.pinchObject);
            this.pinchObject = null;
        }
    }

    void HandleImageScaleChange(float scale)
    {
        // During step 2 with the pinch guide shown, a scale change places a hand guide at the
        // pinch spot. The pinch guide is removed in every case.
        if (guideStep == 2 && this.pinchObject != null)
        {
            // move hand to pinch pos
            ShowHandGuide(pinchObject.GetComponent<RectTransform>().anchoredPosition);
        }
        RemovePinchGuide();
    }

    public void ResetPictureZoom()
    {
        upArea.ZoomOut();
        downArea.ZoomOut();
    }

    virtual public AnswerPosition ShowHint()
    {
        PictureAnswer toClickAnswer = null;
        int order = 0;
        // Order counts answers from 1 in array order, so the returned Order is the 1-based index
        // of the first unmatched answer.
        foreach (PictureAnswer answer in gameSession.Answers)
        {
            order++;
            if (!answer.Matched)
            {
                toClickAnswer = answer;
                break;
            }
        }

        if (toClickAnswer == null)
        {
            // no answer left
            return null;
        }

        // Both areas zoom to the answer. The magnifier and the returned position come from one
        // area chosen at random.
        Vector3 up = this.upArea.ZoomIn(toClickAnswer.Position);
        Vector3 down = this.downArea.ZoomIn(toClickAnswer.Position);

        HintMagnifier targetHint;
        Vector3 targetPos;
        if (Random.Range(0, 2) == 0)
        {
            targetHint = upArea.ShowHint(toClickAnswer.Position, false);
            targetPos = up;
        }
        else
        {
            targetHint = this.downArea.ShowHint(toClickAnswer.Position, false);
            targetPos = down;
        }
        return new AnswerPosition(targetPos, order);
    }

    public void HideHint()
    {
        this.upArea.HideHintMagnifier();
        this.downArea.HideHintMagnifier();
    }

    /// <summary>
    /// 自动提示
    /// </summary>
    public void ShowAutoHint()
    {
        PictureAnswer toClickAnswer = null;
        int order = 0;
        foreach (PictureAnswer answer in gameSession.Answers)
        {
            order++;
            if (!answer.Matched)
            {
                toClickAnswer = answer;
                break;
            }
        }

        if (toClickAnswer == null)
        {
            // no answer left
            return;
        }

        // Both areas are zoomed out before each shows the auto hint at the answer position.
        this.upArea.ZoomOut();
        this.downArea.ZoomOut();

        this.upArea.ShowAutoHint(toClickAnswer.Position);
        this.downArea.ShowAutoHint(toClickAnswer.Position);
    }

    public void SetAreaFreeze(bool isFreeze)
    {
        this.upArea.SetAreaFreeze(isFreeze);
        this.downArea.SetAreaFreeze(isFreeze);
    }
}

/// <summary>
/// Result of ShowHint: the position from the chosen area's ZoomIn and the 1-based answer order.
/// </summary>
public class AnswerPosition
{
    public AnswerPosition(Vector3 pos, int order)
    {
        this.Position = pos;
        this.Order = order;
    }

    public Vector3 Position { get; set; }

    public int Order { get; set; }
}
