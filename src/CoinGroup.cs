/*
 * Shows the wallet's coin total. When coins are gained, the number counts up over half a second;
 * otherwise it is set at once. The displayed text is the only record of the current on-screen
 * value. UpdateCoinCount starts a countdown, and Update closes the gap each frame using real time,
 * so the count-up ignores timeScale.
 */
using UnityEngine;
using UnityEngine.UI;

#pragma warning disable 0649

public class CoinGroup : MonoBehaviour
{
    public Image image;
    public Text text;
    public bool onClickEnabled;

    private const float AnimationDuration = 0.5f;
    /// <summary>
    /// Seconds left in the current count-up; 0 or less means idle.
    /// </summary>
    private float countDownTime;
    private float lastTime;
    private string mTag;

    private void Start()
    {
        text.text = WalletManager.Instance.Coins.ToString();
        GameEvents.CoinChangeEvent.AddListener(UpdateCoinCount);
    }

    void OnDestroy()
    {
        GameEvents.CoinChangeEvent.RemoveListener(UpdateCoinCount);
    }

    private void Update()
    {
        if (countDownTime > 0)
        {
            var deltaTime = Time.realtimeSinceStartup - lastTime;
            var displayCount = GetCurrentDisplayCount();

            // Adds the elapsed share of the remaining time to the gap. For example, 0.1 s of a 0.5
            // s countdown with a gap of 100 adds 20. The int cast truncates, so the final frame
            // snaps to the exact value.
            var addValue = (int) (deltaTime / countDownTime * (WalletManager.Instance.Coins - displayCount));
            countDownTime -= deltaTime;
            var display = displayCount + addValue;
            // On the last frame, shows the exact wallet value so that truncation leaves no
            // remainder.
            if (countDownTime <= 0)
            {
                display = WalletManager.Instance.Coins;
            }

            text.text = display.ToString();
        }

        // Updated every frame, even when idle, so the first step of a new count-up covers only one
        // frame.
        lastTime = Time.realtimeSinceStartup;
    }

    /**
     * 通过动画方式更新界面上的coins
     */
    private void UpdateCoinCount(int coins)
    {
        var displayCount = GetCurrentDisplayCount();

        // Equal or lower values are written at once; only an increase is animated.
        if (displayCount >= coins)
        {
            text.text = coins.ToString();
        }
        else
        {
            countDownTime = AnimationDuration;
        }
    }

    private int GetCurrentDisplayCount()
    {
        if (string.IsNullOrEmpty(text.text))
        {
            return 0;
        }

        // Reads the value back from the label, so the text must hold an integer.
        return int.Parse(text.text);
    }

    public void OnClick()
    {
        if (onClickEnabled)
        {
            if (!string.IsNullOrEmpty(mTag))
            {
                FirebaseAnalyticsUtil.recordUserBehavior(mTag);
            }
            DialogUtil.ShowDialog("ShopDialog");
        }
    }

    public void SetLogTag(string tag)
    {
        mTag = tag;
    }
}
