/*
 * Fills the circle over one second, then fades it out during the next second. The particles stop
 * at 4 s and the object is destroyed at 6 s.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class AutoHintAnim : MonoBehaviour
{
    public Image circleImage;
    public ParticleSystem particleSystem;

    private void Start()
    {
        circleImage.fillAmount = 0;
        circleImage.DOFillAmount(1f, 1f);


        Timer.Schedule(1f, () => { circleImage.DOFade(0f, 1f); }, this);
        Timer.Schedule(4f, () => { particleSystem.Stop(); }, this);
        Timer.Schedule(6f, () =>
        {
            Destroy(gameObject);
        }, this);
    }
}
