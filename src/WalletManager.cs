/*
 * Keeps coins and hearts in CPlayerPrefs, and each change is saved and announced through a
 * GameEvents event. Spending a heart from a full stock stamps a countdown start. RestoreHearts
 * runs on Awake and on every Update, adds one heart per full HeartRefillTime since that stamp, and
 * moves the stamp forward by the periods it used. Update also raises the countdown event whenever
 * the seconds left change.
 */
using UnityEngine;
using Utils;

public class WalletManager : MonoSingleton<WalletManager>
{
    public const int MaxHearts = 5;
    public const int HeartRefillTime = 1800;    // 30 minutes a heart
    private const int InitCoins = 100;

    private const string PREF_KEY_COINS = "wallet_coins";
    private const string PREF_KEY_HEARTS = "wallet_hearts";
    private const string PREF_KEY_HEART_COUNTING_START = "wallet_heart_counting_start";

    /// <summary>
    /// -1 never equals a real countdown, which is at least 0, so the first Update always raises the
    /// event.
    /// </summary>
    private int lastCountDown = -1;

    public int Coins
    {
        get { return CPlayerPrefs.GetInt(PREF_KEY_COINS, InitCoins); }
    }

    public int Hearts
    {
        get { return CPlayerPrefs.GetInt(PREF_KEY_HEARTS, MaxHearts); }
    }

    // unlimited lives for good, as opposed to the timed window of UserStrategy; nothing in the game grants them
    public bool HeartsInfinite
    {
        get { return false; }
    }

    private void Awake()
    {
        RestoreHearts();
    }

    private void Update()
    {
        RestoreHearts();
        int countDown = GetHeartCountingTimeLeft();
        if (countDown != lastCountDown)
        {
            lastCountDown = countDown;
            GameEvents.EnergyCountDownChangeEvent.Invoke(countDown);
        }
    }

    public void AddCoins(int coins)
    {
        SetCoins(Coins + coins);
    }

    public void ConsumeCoins(int coins)
    {
        SetCoins(Coins - coins);
    }

    public void AddHearts(int hearts)
    {
        // Capped at MaxHearts: with 4 hearts, adding 3 gives 5.
        SetHearts(Mathf.Min(MaxHearts, Hearts + hearts));
    }

    public int ConsumeHeart()
    {
        if (IsHeartsInfinite() || Hearts <= 0)
        {
            return Hearts;
        }
        // Only leaving a full stock starts the countdown; below full, one is already running, and
        // a new stamp would throw away the time already counted.
        if (IsHeartsFull())
        {
            CPlayerPrefs.SetInt(PREF_KEY_HEART_COUNTING_START, TimeUtil.GetCurrentUnixTimeStamp());
        }
        SetHearts(Hearts - 1);
        return Hearts;
    }

    public void RefillHearts()
    {
        SetHearts(MaxHearts);
    }

    public bool IsHeartsFull()
    {
        return Hearts >= MaxHearts;
    }

    public bool IsHeartsInfinite()
    {
        return HeartsInfinite || UserStrategy.IsInfiniteLifeTime();
    }

    // seconds until the next heart comes back, 0 when the hearts are full
    public int GetHeartCountingTimeLeft()
    {
        if (IsHeartsFull())
        {
            return 0;
        }
        // With no stored stamp, the start is taken as now, which gives the full period. Example:
        // start 1000 and now 2500 give 300.
        int start = CPlayerPrefs.GetInt(PREF_KEY_HEART_COUNTING_START, TimeUtil.GetCurrentUnixTimeStamp());
        return Mathf.Max(0, start + HeartRefillTime - TimeUtil.GetCurrentUnixTimeStamp());
    }

    // gives back the hearts whose countdown has run out, also while the game was closed
    private void RestoreHearts()
    {
        if (IsHeartsFull())
        {
            return;
        }
        int now = TimeUtil.GetCurrentUnixTimeStamp();
        int start = CPlayerPrefs.GetInt(PREF_KEY_HEART_COUNTING_START, now);
        // Example: start 0 and now 4000 give 2 hearts, and the stamp moves to 3600, so the 400
        // seconds carry toward the next heart.
        int restored = (now - start) / HeartRefillTime;
        if (restored > 0)
        {
            CPlayerPrefs.SetInt(PREF_KEY_HEART_COUNTING_START, start + restored * HeartRefillTime);
            AddHearts(restored);
        }
    }

    private void SetCoins(int coins)
    {
        CPlayerPrefs.SetInt(PREF_KEY_COINS, coins);
        CPlayerPrefs.Save();
        GameEvents.CoinChangeEvent.Invoke(coins);
    }

    private void SetHearts(int hearts)
    {
        CPlayerPrefs.SetInt(PREF_KEY_HEARTS, hearts);
        CPlayerPrefs.Save();
        GameEvents.EnergyChangeEvent.Invoke(hearts);
    }
}
