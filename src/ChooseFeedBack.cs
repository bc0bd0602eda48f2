/*
 * Shows a four-way choice that reveals a personality result. Start fills each ChooseOption by
 * index from four parallel text arrays and wires open and close callbacks. Opening a card dims the
 * background, fades in the share and continue buttons, and lifts the card out of the hidden option
 * group. Closing reverses this, and the isShowing flag keeps a second card from opening while one
 * is shown. Continue raises Story2ChoiceEnd.
 */
using System;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class ChooseFeedBack : MonoBehaviour
{
    [SerializeField]
    private ChooseOption[] chooseOptions;
    [SerializeField]
    private Transform chooseParent;
    [SerializeField]
    private Image optionMask;
    [SerializeField]
    private Button shareBtn;
    [SerializeField]
    private Button continueBtn;

    /// <summary>
    /// The four arrays are parallel: index i of each feeds chooseOptions[i], so each needs at least
    /// chooseOptions.Length entries.
    /// </summary>
    private string[] optionTitles = new string[4] {
        "Trust her",
        "Break up with her",
        "Join them",
        "Hit that home wrecker"
    };

    private string[] optionQuestions = new string[4] {
        "What's your personality?",
        "What's your personality?",
        "What's your personality?",
        "What's your personality?"
    };

    private string[] optionAnswerTypes = new string[4] {
        "The Easygoing, Self-Effacing Type",
        "The Rational, Idealistic Type",
        "The Busy, Variety-Seeking Type",
        "The Powerful, Dominating Type"
    };

    private string[] optionContexts = new string[4] {
        "You are usually creative, optimistic and supportive, but can also be too willing to go along with others to keep the peace. You want everything to go smoothly and be without conflict.",
        "Principled, Purposeful, Self-Controlled and Perfectionistic. You are conscientious and ethical, with a strong sense of right and wrong. Well-organized, orderly and fastidious, you try to maintain high standards.",
        "Spontaneous, Versatile. You are extroverted, optimistic, versatile and spontaneous. Playful, high-spirited and practical. You constantly seek new and exciting experiences.",
        "You are self-confident, strong and assertive. Protective, resourceful, straight-talking and decisive, but can also be ego-centric and domineering. You must control your environment, especially people."
    };

    // 显示的时间
    private float fadeDuration = 0.2f;

    /// <summary>
    /// True while a card is open; OnOptionClick ignores clicks until OnCloseClick clears it.
    /// </summary>
    private bool isShowing = false;

    void Start()
    {
        SetOptionInfo();
        // The mask starts fully transparent and the continue button hidden until a card opens.
        UnityUtil.SetAlpha(optionMask, 0);
        shareBtn.onClick.AddListener(OnShareClick);
        continueBtn.onClick.AddListener(OnContinueClick);
        continueBtn.gameObject.SetActive(false);
    }


    public void SetOptionInfo()
    {
        for (int i = 0; i < chooseOptions.Length; i++)
        {
            chooseOptions[i].SetOptionInfo(new ChooseOptionContext
            {
                title = optionTitles[i],
                questions = optionQuestions[i],
                answerType = optionAnswerTypes[i],
                context = optionContexts[i]
            }, OnOptionClick, OnCloseClick, 0.5f);
        }
    }

    /// <summary>
    /// 点击选项
    /// </summary>
    /// <param name="chooseOption"></param>
    private void OnOptionClick(ChooseOption chooseOption)
    {
        if (isShowing)
        {
            return;
        }
        continueBtn.gameObject.SetActive(true);
        isShowing = true;
        optionMask.DOFade(0.6f, fadeDuration);
        shareBtn.image.DOFade(1, fadeDuration);
        continueBtn.image.DOFade(1, fadeDuration);
        // The card is moved under this transform before chooseParent is deactivated; if it stayed
        // inside, hiding the group would hide the selected card too.
        chooseOption.transform.SetParent(transform);
        chooseParent.gameObject.SetActive(false);
        chooseOption.SelectAnimationEnter();
    }


    /// <summary>
    /// 点击关闭
    /// </summary>
    /// <param name="chooseOption"></param>
    private void OnCloseClick(ChooseOption chooseOption)
    {
        isShowing = false;
        optionMask.DOFade(0, fadeDuration);
        shareBtn.image.DOFade(0, fadeDuration);
        // isShowing is read when the fade completes, so if another card opens during the fade,
        // continue stays visible.
        continueBtn.image.DOFade(0, fadeDuration).OnComplete(() =>
        {
            continueBtn.gameObject.SetActive(isShowing);
        });
        // Puts the card back in the group and reactivates the group so every option shows again
        // while the card animates home.
        chooseOption.transform.SetParent(chooseParent.transform);
        chooseParent.gameObject.SetActive(true);
        chooseOption.SelectAnimationExit();
    }

    private void OnShareClick()
    {
    }

    private void OnContinueClick()
    {
        GameEvents.Story2ChoiceEnd.Invoke();
    }
}
