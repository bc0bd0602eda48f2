/*
 * Flies heart images from a point to the heart counter, then credits the wallet with hearts and
 * destroys itself. A static AddHearts entry loads the prefab from Resources, assigns the main
 * camera to its Canvas, chooses an image count and calls PlayHeartsAnimation. PlayHeartsAnimation
 * joins a staggered scale-and-path tween per heart into one unscaled-time sequence. When the
 * sequence is killed, the hearts are added in a single call and the canvas object is destroyed.
 */
using DG.Tweening;
using UnityEngine;

public class AddHeartsAnimation : MonoBehaviour
{
    public GameObject heartImagePrefab;
    public Transform heartAnimContainer;
    public Transform hearGroupImage;

    private void PlayHeartsAnimation(int hearts, Vector3 from, int numAnimHearts)
    {
        var seq = DOTween.Sequence();

        seq.AppendInterval(0.01f);

        for (int i = 0; i < numAnimHearts; i++)
        {
            var heartAnimObj = Instantiate(heartImagePrefab);
            heartAnimObj.transform.position = from;
            heartAnimObj.transform.SetParent(heartAnimContainer);
            heartAnimObj.SetActive(true);
            heartAnimObj.transform.localScale = Vector3.one * 0.05f;

            var pos = heartAnimObj.transform.position;
            var x = pos.x;
            var y = pos.y;
            var z = pos.z;
            // Each heart starts up to 0.6 units left or right of the origin, so their paths spread
            // out.
            var posX = x + Random.Range(-0.6f, 0.6f);
            heartAnimObj.transform.position = new Vector3(posX, y, z);

            var des = hearGroupImage.transform.position;

            var points = GetMovePath.GetDiamondMovePath(heartAnimObj.transform.position, des).ToArray();

            var heartSeq = DOTween.Sequence();
            heartSeq.Append(heartAnimObj.transform.DOScale(Vector3.one, 0.3f));
            heartSeq.Join(heartAnimObj.transform.DOPath(points, 0.8f));
            heartSeq.OnComplete(() => { Destroy(heartAnimObj); });
            if (i == 0)
            {
                seq.Join(heartSeq);
            }
            else
            {
                // Staggered starts of 0.05 s per index; the fifth heart (i = 4) waits 0.2 s.
                seq.Join(heartSeq.SetDelay(i * 0.05f));
            }
        }

        // Fires when the sequence is killed, which by default happens on completion. The full
        // hearts amount is credited once here.
        seq.OnKill(() => { WalletManager.Instance.AddHearts(hearts); Destroy(gameObject); });

        // Unscaled time keeps the animation running while the game is paused through timeScale.
        seq.SetUpdate(true);
    }

    public static void AddHearts(int hearts, Vector3 from, bool calcHeartNum = true)
    {
        var prefab = Resources.Load<AddHeartsAnimation>("Dialogs/AddHeartsAnimation");
        var dialog = Instantiate(prefab);
        dialog.GetComponent<Canvas>().worldCamera = Camera.main;
        // With calcHeartNum false, the number of images equals the heart amount, uncapped.
        var numAnimHearts = calcHeartNum ? CalculateAnimHearts(hearts) : hearts;
        dialog.PlayHeartsAnimation(hearts, from, numAnimHearts);
    }

    public static void AddHearts(int hearts, Vector3 from, int heartMultiplier)
    {
        var prefab = Resources.Load<AddHeartsAnimation>("Dialogs/AddHeartsAnimation");
        var dialog = Instantiate(prefab);
        dialog.GetComponent<Canvas>().worldCamera = Camera.main;
        // The multiplier is applied after clamping, so the result ranges from 3 × heartMultiplier
        // to 20 × heartMultiplier.
        var numAnimHearts = CalculateAnimHearts(hearts) * heartMultiplier;
        dialog.PlayHeartsAnimation(hearts, from, numAnimHearts);
    }

    private static int CalculateAnimHearts(int hearts)
    {
        // Equivalent to clamping hearts / 50 into 3..20. For example, 60 hearts gives 1, raised to
        // 3; 2000 gives 40, lowered to 20.
        return Mathf.Max(Mathf.Min(hearts / 50, 20), 3);
    }
}
