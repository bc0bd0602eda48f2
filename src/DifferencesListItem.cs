/*
 * Marks a list entry as found. Bingo chooses either the given clue sprite at 0.3 scale or the
 * serialized star sprite at full scale. After a delay it shows that sprite in starImg with a
 * bouncing grow and fade-in while the background image fades out, and it spawns a particle prefab
 * under the item.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class DifferencesListItem : MonoBehaviour
{
    [SerializeField]
    private Image bgImg;

    [SerializeField]
    private Image starImg;

    [SerializeField]
    private Sprite starSprite;

    /// <summary>
    /// Target scale for the reveal tween. Bingo sets it before the delayed show, and PlayAnim reads
    /// it.
    /// </summary>
    private float imgTargetScale = 1;
    // Start is called before the first frame update
    void Start()
    {
        starImg.gameObject.SetActive(false);
        starImg.SetNativeSize();
    }

    public void Bingo(Sprite clueSprite, float? delay = null)
    {
        // A null delay falls back to 1.35 s; an explicit 0 is kept.
        delay = delay == null ? 1.35f : delay.Value;
        if (clueSprite == null)
        {
            imgTargetScale = 1;
            ShowImageDelay(starSprite, delay.Value);
        }
        else
        {
            // Clue sprites are shown at 30 % of their native size, star sprites at 100 %.
            imgTargetScale = 0.3f;
            ShowImageDelay(clueSprite, delay.Value);
        }
    }

    void ShowImageDelay(Sprite clueSprite, float delay)
    {
        Timer.Schedule(delay, () =>
        {
            starImg.gameObject.SetActive(true);
            ShowImage(clueSprite);
        }, this);
    }

    void ShowImage(Sprite sprite)
    {
        starImg.sprite = sprite;
        starImg.SetNativeSize();
        PlayAnim();
    }

    void PlayAnim()
    {
        // Scale and alpha are reset to zero, so every reveal starts from nothing whatever state
        // the image was in.
        starImg.transform.localScale = Vector2.zero;
        var col = starImg.color;
        col.a = 0;
        starImg.color = col;
        var seq = DOTween.Sequence();
        seq.Append(starImg.transform.DOScale(imgTargetScale, 0.5f).SetEase(Ease.OutBounce));
        seq.Join(starImg.DOFade(1, 0.5f).SetEase(Ease.OutBounce));
        seq.Join(bgImg.DOFade(0, 0.5f));

        AddEffects();
    }

    void AddEffects()
    {
        var particePrefab = Resources.Load<GameObject>("Prefabs/CorrectParticle");
        particePrefab = Instantiate(particePrefab, transform);
        // Halves whatever scale the particle prefab was instantiated with.
        particePrefab.transform.localScale = particePrefab.transform.localScale / 2;
    }
}
