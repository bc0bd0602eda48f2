/*
 * Rating prompt with five star buttons: the first star tap expands the panel once with a DOTween
 * sequence, each tap lights or dims stars and pulses the selected ones, and five stars shows
 * fivePanel while any lower count shows fourPanel. The submit button opens the contact path and
 * closes; RateUsFiveStar opens the store rating through PlatformUtils.RateUs. number holds the
 * current selection and lastNumber the previous one, which PlayedAnim compares to choose between
 * lighting and dimming.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class RateUsDialog : Dialog
{
    public RectTransform rectContent;
    public RectTransform rectPanelBg;
    public RectTransform rectTop;
    public RectTransform rectStars;
    public RectTransform rectButtons;
    public GameObject fivePanel;
    public GameObject fourPanel;
    public Button submit;
    public Button back;
    public Button close;
    public Text rateText;
    public Button[] stars;
    public Sprite[] sprites;
    /// <summary>
    /// Stars selected by the latest tap, 1 to 5; 0 before any tap.
    /// </summary>
    private int number;
    /// <summary>
    /// Selection before the latest tap; set after PlayedAnim, so it still holds the old value
    /// during it.
    /// </summary>
    private int lastNumber;
    /// <summary>
    /// Set once the panel has expanded, so the growth runs only on the first star tap.
    /// </summary>
    private bool anim;

    public RateUsDialog()
    {

    }
    public override void Show()
    {
        base.Show();

        stars[0].onClick.AddListener(OnStarClick1);
        stars[1].onClick.AddListener(OnStarClick2);
        stars[2].onClick.AddListener(OnStarClick3);
        stars[3].onClick.AddListener(OnStarClick4);
        stars[4].onClick.AddListener(OnStarClick5);

        submit.onClick.AddListener(OnSubmitClick);
        back.onClick.AddListener(OnBackClick);
        rateText.text = "Rate 5 Stars in Google Play?";
    }

    private void OnDestroy()
    {
        stars[0].onClick.RemoveListener(OnStarClick1);
        stars[1].onClick.RemoveListener(OnStarClick2);
        stars[2].onClick.RemoveListener(OnStarClick3);
        stars[3].onClick.RemoveListener(OnStarClick4);
        stars[4].onClick.RemoveListener(OnStarClick5);

        submit.onClick.RemoveListener(OnSubmitClick);
        back.onClick.RemoveListener(OnBackClick);
    }

    private void OnStarClick1()
    {
        number = 1;
        PlayedAnim();
        lastNumber = 1;
    }
    private void OnStarClick2()
    {
        number = 2;
        PlayedAnim();
        lastNumber = 2;
    }
    private void OnStarClick3()
    {
        number = 3;
        PlayedAnim();
        lastNumber = 3;
    }
    private void OnStarClick4()
    {
        number = 4;
        PlayedAnim();
        lastNumber = 4;
    }

    private void OnStarClick5()
    {
        number = 5;
        PlayedAnim();
        fivePanel.SetActive(true);
        fourPanel.SetActive(false);
        lastNumber = 5;
    }

    void PlayedAnim()
    {
        if (!anim)
        {
            Sequence panelSequence = DOTween.Sequence();
            // Content grows first, then the background grows by the same 315 while the top and
            // stars rise by half of it (157.5) and the buttons by 257.5, each step taking 0.2 s.
            panelSequence.Append(rectContent.DOSizeDelta(new Vector2(rectContent.sizeDelta.x, rectContent.sizeDelta.y + 315f), 0.2f));
            panelSequence.Append(rectPanelBg.DOSizeDelta(new Vector2(rectPanelBg.sizeDelta.x, rectPanelBg.sizeDelta.y + 315f), 0.2f));
            panelSequence.Join(rectTop.DOAnchorPosY(rectTop.anchoredPosition.y + 157.5f, 0.2f));
            panelSequence.Join(rectStars.DOAnchorPosY(rectStars.anchoredPosition.y + 157.5f, 0.2f));
            panelSequence.Join(rectButtons.DOAnchorPosY(rectButtons.anchoredPosition.y + 157.5f + 100f, 0.2f));
            anim = true;
        }
        fivePanel.SetActive(number == 5);
        fourPanel.SetActive(number != 5);

        for (int i = 0; i < number; i++)
        {
            Image starImage = stars[i].GetComponent<Image>();
            // Lowering the count dims stars from index number up to 4 and leaves the lower ones
            // lit from the earlier larger pick: going from 4 to 2 dims indices 2, 3 and 4. An
            // equal or higher count lights stars 0 to number-1.
            if (number < lastNumber)
            {
                for (int j = number; j < 5; j++)
                {
                    stars[j].GetComponent<Image>().sprite = sprites[0];
                }
            }
            else
            {
                starImage.sprite = sprites[1];
            }

            RectTransform starTransform = starImage.GetComponent<RectTransform>();
            starTransform.localScale = new Vector3(1f, 1f, 1f);
            // Each selected star pulses to 1.5x and back over 0.6 s, starting from scale 1 so
            // repeated taps do not compound.
            Sequence scaleSequence = DOTween.Sequence();
            scaleSequence.Append(starTransform.DOScale(1.5f, 0.3f));
            scaleSequence.Append(starTransform.DOScale(1f, 0.3f));
        }
        Debug.Log(number + "   " + lastNumber);
    }

    /// <summary>
    /// Submit sends the player to the contact path, not to the store rating.
    /// </summary>
    private void OnSubmitClick()
    {
        RateUsUnderFourStar();
        Close();
        FirebaseAnalyticsUtil.recordUserBehavior("Rate_us_submit");
    }
    public void RateUsUnderFourStar()
    {
        PlatformUtils.ContactUs();
    }

    public void RateUsFiveStar()
    {
        PlatformUtils.RateUs();
        Close();
        FirebaseAnalyticsUtil.recordUserBehavior("Rate_us_submit");
    }

    public void OnBackClick()
    {
        Close();
        FirebaseAnalyticsUtil.recordUserBehavior("Rate_us_no_thxs");
    }

    public void OnCloseClick()
    {
        FirebaseAnalyticsUtil.recordUserBehavior("Rate_us_close");
        Close();
    }
}
