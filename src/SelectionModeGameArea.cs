/*
 * Runs a pick-one-option round: SelectionModeGameArea marks the answer, hands out the result
 * prefabs and opens or closes the options' covers, while each SelectionModeOption handles its own
 * click. A click blocks every option, opens that cover, spawns the correct or wrong prefab and
 * then raises SelectionModeCorrect or SelectionModeWrong, which the area turns into GameWinEvent
 * or GameFailEvent. Options start blocked in Start, so play needs SetBlock(false) from a caller.
 */
using UnityEngine;
using UnityEngine.Events;
using System;
using DG.Tweening;
using UnityEngine.UI;

public class SelectionModeGameArea : LevelArea {

    [SerializeField] public SelectionModeOption[] options;
    int answers;

    void Start() {
        RegEvents();

        SetBlock(true);
    }

    /// <summary>
    /// Listeners on the static GameEvents are removed here so they stop calling into a destroyed
    /// area.
    /// </summary>
    void OnDestroy() {
        UnRegEvents();
    }

    void RegEvents() {
        GameEvents.SelectionModeCorrect.AddListener(OnCorrect);
        GameEvents.SelectionModeWrong.AddListener(OnWrong);
    }

    void UnRegEvents() {
        GameEvents.SelectionModeCorrect.RemoveListener(OnCorrect);
        GameEvents.SelectionModeWrong.RemoveListener(OnWrong);
    }

    /// <summary>
    /// answer is one-based: SetAnswer(1) marks options[0], and 0 or a value above the option count
    /// throws.
    /// </summary>
    public void SetAnswer(int answer) {
        this.options[answer - 1].IsTheAnswer = true;
    }
    public void SetPrefabs(GameObject correctPrefab, GameObject wrongPrefab) {
        foreach (SelectionModeOption option in options) {
            option.CorrectPrefab = correctPrefab;
            option.WrongPrefab = wrongPrefab;
        }
    }

    public void OnCorrect(SelectionModeOption selectedOption) {
        SetBlock(true);

        GameEvents.GameWinEvent.Invoke();
    }

    public void OnWrong(SelectionModeOption selectedOption) {
        SetBlock(true);
        GameEvents.GameFailEvent.Invoke();
    }

    /// <summary>
    /// An index at or past the end is ignored, and onComplete then never runs.
    /// </summary>
    public void IntroOption(int optionIndex, Action onComplete) {
        if (optionIndex < this.options.Length) {
            this.options[optionIndex].Open(onComplete);
        }
    }

    /// <summary>
    /// Closes every option but calls onComplete only once, when the first close finishes; the
    /// shared isClosed flag drops the later calls. With no options it is never called.
    /// </summary>
    public void CloseAll(Action onComplete) {
        bool isClosed = false;
        foreach (var option in this.options) {
            option.Close(() => {
                if (!isClosed && onComplete != null) {
                    isClosed = true;
                    onComplete();
                }
            });
        }
    }

    public void SetBlock(bool isBlocked) {
        foreach (SelectionModeOption option in options) {
            option.IsBlocked = isBlocked;
        }
    }
}

public class SelectionModeOption : MonoBehaviour {

    public Image closeImg;
    public GameObject WrongPrefab { get; set; }
    public GameObject CorrectPrefab { get; set; }
    public bool IsTheAnswer { get; set; }
    public bool IsBlocked { get; set; }
    public GameSelectionMode GameSelectionMode { get; set; }

    void Start() {
        GetComponent<Button>().onClick.AddListener(OnClick);

        Transform clickRect = transform.Find("ClickRect");
        if (clickRect) {
            clickRect.GetComponent<Image>().SetAlpha(0);
        }
    }

    void OnDestroy() {
        GetComponent<Button>().onClick.RemoveListener(OnClick);
    }

    public void Open(Action onComplete) {
        PlayOpenAnim(onComplete);
    }

    public void Close(Action onComplete) {
        PlayCloseAnim(onComplete);
    }

    /// <summary>
    /// Without closeImg the callback runs at once, so the correct and wrong chains still continue.
    /// </summary>
    void PlayOpenAnim(Action onComplete) {
        if (closeImg == null) {
            if (onComplete != null) {
                onComplete();
            }
            return;
        }
        closeImg.transform.DOScaleX(.16f, .2f).OnComplete(() => {
            if (onComplete != null) {
                onComplete();
            }
        });
    }

    void PlayCloseAnim(Action onComplete) {
        if (closeImg == null) {
            if (onComplete != null) {
                onComplete();
            }
            return;
        }
        closeImg.transform.DOScaleX(1f, .2f).OnComplete(() => {
            if (onComplete != null) {
                onComplete();
            }
        });
    }

    public void OnClick() {
        if (IsBlocked) {
            return;
        }
        // Blocks all options before the animation, so clicks during the delay are ignored; a
        // SelectionModeGameArea must be on a parent.
        GetComponentInParent<SelectionModeGameArea>().SetBlock(true);
        if (IsTheAnswer) {
            PlayCorrectAnim();
        } else {
            PlayWrongAnim();
        }
    }

    public void PlayCorrectAnim() {
        PlayOpenAnim(() => {
            Instantiate(CorrectPrefab, transform);
            Timer.Schedule(.2f,() => {
                GameEvents.SelectionModeCorrect.Invoke(this);
            }, this);
        });
    }

    /// <summary>
    /// Same chain as the correct path, but the event waits 1 s instead of 0.2 s.
    /// </summary>
    public void PlayWrongAnim() {
        PlayOpenAnim(() => {
            Instantiate(WrongPrefab, transform);
            Timer.Schedule(1f, () => {
                GameEvents.SelectionModeWrong.Invoke(this);
            }, this);
        });
    }
}
