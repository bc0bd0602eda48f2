/*
 * Flies a batch of coin images from a point to the coin counter, then credits the wallet and
 * removes itself. Each static AddCoins entry loads the prefab from Resources, points its Canvas at
 * the main camera, picks how many images to fly and calls PlayCoinsAnimation. PlayCoinsAnimation
 * joins one scale-and-path tween per coin into a single sequence. The wallet credit and the
 * destruction of the whole canvas are both tied to that sequence being killed.
 */
using DG.Tweening;
using UnityEngine;

public class AddCoinsAnimation : MonoBehaviour
{
    public GameObject coinImagePrefab;
    public Transform coinAnimContainer;
    public Transform coinGroupImage;

    private void PlayCoinsAnimation(int coins, Vector3 from, int numAnimCoins)
    {
        var seq = DOTween.Sequence();

        seq.AppendInterval(0.01f);

        for (int i = 0; i < numAnimCoins; i++)
        {
            var coinAnimObj = Instantiate(coinImagePrefab);
            coinAnimObj.transform.position = from;
            coinAnimObj.transform.SetParent(coinAnimContainer);
            coinAnimObj.SetActive(true);
            coinAnimObj.transform.localScale = Vector3.one * 0.05f;

            var pos = coinAnimObj.transform.position;
            var x = pos.x;
            var y = pos.y;
            var z = pos.z;
            // Random horizontal jitter of up to 0.6 world units either side, so the coins do not
            // all follow the same path.
            var posX = x + Random.Range(-0.6f, 0.6f);
            coinAnimObj.transform.position = new Vector3(posX, y, z);

            var des = coinGroupImage.transform.position;

            var points = GetMovePath.GetDiamondMovePath(coinAnimObj.transform.position, des).ToArray();

            var coinSeq = DOTween.Sequence();
            coinSeq.Append(coinAnimObj.transform.DOScale(Vector3.one, 0.3f));
            coinSeq.Join(coinAnimObj.transform.DOPath(points, 0.8f));
            coinSeq.OnComplete(() => { Destroy(coinAnimObj); });
            // Every coin after the first is staggered by 0.05 s per index; for example, the coin
            // at i = 9 starts 0.45 s after the first.
            if (i == 0)
            {
                seq.Join(coinSeq);
            }
            else
            {
                seq.Join(coinSeq.SetDelay(i * 0.05f));
            }
        }

        // DOTween kills a sequence when it completes by default, so this runs once per animation.
        // It adds the full coin amount in one call, whatever number of images was flown.
        seq.OnKill(() => { WalletManager.Instance.AddCoins(coins); Destroy(gameObject); });

        // Runs on unscaled time, so the animation still plays when Time.timeScale is 0.
        seq.SetUpdate(true);
    }

    public static void AddCoins(int coins, Vector3 from, bool caclCoinNum = true)
    {
        var prefab = Resources.Load<AddCoinsAnimation>("Dialogs/AddCoinsAnimation");
        var dialog = Instantiate(prefab);
        dialog.GetComponent<Canvas>().worldCamera = Camera.main;
        // With caclCoinNum false, the coin amount itself is used as the number of images, with no
        // upper cap.
        var numAnimCoins = caclCoinNum ? CalculateAnimCoins(coins) : coins;
        dialog.PlayCoinsAnimation(coins, from, numAnimCoins);
    }

    public static void AddCoins(int coins, Vector3 from, int coinMultiplier)
    {
        var prefab = Resources.Load<AddCoinsAnimation>("Dialogs/AddCoinsAnimation");
        var dialog = Instantiate(prefab);
        dialog.GetComponent<Canvas>().worldCamera = Camera.main;
        // The clamped count is scaled afterwards, so a multiplier of 2 gives between 6 and 40
        // images.
        var numAnimCoins = CalculateAnimCoins(coins) * coinMultiplier;
        dialog.PlayCoinsAnimation(coins, from, numAnimCoins);
    }

    private static int CalculateAnimCoins(int coins)
    {
        // Integer division, then a clamp to 3..20. For example, 100 coins gives 2, raised to 3;
        // 1000 gives 20; 5000 gives 100, capped to 20.
        return Mathf.Clamp(coins / 50, 3, 20);
    }
}
