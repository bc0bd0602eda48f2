/*
 * Shows the time left until the next energy refill as MM:SS on the attached Text. Two game events
 * drive it; it subscribes to them in Start and unsubscribes in OnDestroy. The text is cleared once
 * the wallet's hearts are full or the countdown reaches zero.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class EnergyCountDown : MonoBehaviour
{
    private Text text;

    void Start()
    {
        text = GetComponent<Text>();
        GameEvents.EnergyChangeEvent.AddListener(UpdateEnergyCount);
        GameEvents.EnergyCountDownChangeEvent.AddListener(UpdateEnergyCountDown);
        UpdateEnergyCount(WalletManager.Instance.Hearts);
    }

    void OnDestroy()
    {
        GameEvents.EnergyChangeEvent.RemoveListener(UpdateEnergyCount);
        GameEvents.EnergyCountDownChangeEvent.RemoveListener(UpdateEnergyCountDown);
    }

    void UpdateEnergyCount(int energy)
    {
        if (WalletManager.Instance.IsHeartsFull())
        {
            text.text = string.Empty;
        }
    }

    void UpdateEnergyCountDown(int seconds)
    {
        if (seconds > 0)
        {
            // Splits the seconds into minutes and remainder, e.g. 125 seconds gives "NEXT IN
            // 02:05"; 6000 seconds or more prints a three-digit minute.
            text.text = string.Format("NEXT IN {0:00}:{1:00}", seconds / 60, seconds % 60);
        }
        else
        {
            text.text = string.Empty;
        }
    }
}
