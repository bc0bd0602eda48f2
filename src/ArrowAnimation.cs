/*
 * Dims every child Image to half alpha. It then highlights one image at full alpha, stepping along
 * the children every tiemr seconds and wrapping around. No image is highlighted until the first
 * interval has elapsed.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ArrowAnimation : MonoBehaviour
{
    [SerializeField] private float tiemr;
    private Image[] images;
    private Image currenSprite;
    private int index = 0;
    private float darkAlpha = 0.5f;

    private void Start()
    {
        images = transform.GetComponentsInChildren<Image>();
        foreach (var img in images)
        {
            img.SetAlpha(darkAlpha);
        }

        StartCoroutine("Timer");
    }

    IEnumerator Timer()
    {
        while (true)
        {
            yield return new WaitForSeconds(tiemr);
            // With 3 images, index 0 dims image 0 and lights image 1, and so on; index 2 dims
            // image 2 and lights image 0. The modulo keeps index within bounds as it keeps
            // growing.
            images[index % images.Length].SetAlpha(darkAlpha);
            images[(++index) % images.Length].SetAlpha(1);
        }
    }

    private void OnDisable()
    {
        // The coroutine was started by its string name, so it must also be stopped by that name.
        StopCoroutine("Timer");
    }
}
