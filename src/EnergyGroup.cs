/*
 * Shows the player's lives in one of three modes: permanent infinite lives, a timed infinite-life
 * countdown, or a normal count with a refill timer. The display is rebuilt on every energy change
 * event and once per second from Update, so the timers keep ticking. OnClick logs the optional tag
 * and opens the energy dialog.
 */
using Utils;
using UnityEngine;
using UnityEngine.UI;

#pragma warning disable 0649

public class EnergyGroup : MonoBehaviour
{
    public Text energyCount;

    public Text energyTime;

    public Image infinteLiveBgImage;
    public Image infinteLiveImage;
    public Sprite infinteLivesBg;
    public Sprite normalLives;

    private float timeCount;
    private string mTag;

    private void Start()
    {
        RefreshEnergyCount();
        GameEvents.EnergyChangeEvent.AddListener(UpdateEnergyCount);
    }

    private void Update()
    {
        // Scaled frame time accumulates until a full second has passed, then resets to 0.
        timeCount += Time.deltaTime;
        if (timeCount >= 1f)
        {
            RefreshEnergyCount();
            timeCount = 0f;
        }
    }

    private void OnDestroy()
    {
        GameEvents.EnergyChangeEvent.RemoveListener(UpdateEnergyCount);
    }

    private void UpdateEnergyCount(int energy)
    {
        RefreshEnergyCount();
    }

    private void RefreshEnergyCount()
    {
        // Permanent infinite lives show only the infinite icon and background, with both texts
        // cleared.
        if (WalletManager.Instance.HeartsInfinite)
        {
            infinteLiveBgImage.sprite = infinteLivesBg;
            infinteLiveImage.gameObject.SetActive(true);
            energyCount.text = string.Empty;
            energyTime.text = string.Empty;
            energyTime.fontSize = 20;
            energyTime.SetColor("#ffffff");
        }
        else if (UserStrategy.IsInfiniteLifeTime())
        {
            infinteLiveBgImage.sprite = infinteLivesBg;
            infinteLiveImage.gameObject.SetActive(true);
            energyCount.text = string.Empty;
            // Seconds left, computed as the end timestamp minus the current Unix time.
            var lifeLeftTime = UserStrategy.GetInfiniteLifeEndTime() - TimeUtil.GetCurrentUnixTimeStamp();
            energyTime.text = TimeUtil.TimeFormatInMinSec(lifeLeftTime);
            energyTime.SetColor("#ff2b00");
        }
        else
        {
            infinteLiveBgImage.sprite = normalLives;
            infinteLiveImage.gameObject.SetActive(false);
            energyCount.text = WalletManager.Instance.Hearts.ToString();
            // At or above MaxHearts, the timer shows "Full" instead of a refill countdown.
            if (WalletManager.Instance.Hearts >= WalletManager.MaxHearts)
            {
                energyTime.text = "Full";
            }
            else
            {
                var lifeLeftTime = WalletManager.Instance.GetHeartCountingTimeLeft();
                // The timer is left blank when no refill time remains.
                energyTime.text = lifeLeftTime > 0 ? TimeUtil.TimeFormatInMinSec(lifeLeftTime) : string.Empty;
            }
            energyTime.SetColor("#ffffff");
        }
    }

    public void OnClick()
    {
        if (!string.IsNullOrEmpty(mTag))
        {
            FirebaseAnalyticsUtil.recordUserBehavior(mTag);
        }
        DialogUtil.ShowDialog("EnergyDialog");
    }

    public void SetLogTag(string tag)
    {
        mTag = tag;
    }
}
