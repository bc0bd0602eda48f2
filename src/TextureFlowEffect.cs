/*
 * Scrolls the texture of the attached Image's material. While enabled, a coroutine lowers
 * mainTextureOffset each frame by deltaTime * x * xDuration and deltaTime * y * yDuration. The
 * rates come from the Inspector or from Init. OnDestroy stops the coroutine and resets the offset
 * to zero.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class TextureFlowEffect : MonoBehaviour {

    [SerializeField]
    private float x;
    [SerializeField]
    private float y;
    [SerializeField]
    private float xDuration;
    [SerializeField]
    private float yDuration;

    private Material material;

    private Coroutine cor;
    private bool isAllo;

    public void Init(float x, float y, float xDuration, float yDuration) {
        this.x = x;
        this.y = y;
        this.xDuration = xDuration;
        this.yDuration = yDuration;
    }

    private void OnEnable() {
        Image image = GetComponent<Image>();
        if (image) {
            material = image.material;
        }

        // Without an Image or a material no coroutine starts, and OnDisable and OnDestroy see a
        // null cor.
        if (material) {
            cor = StartCoroutine(FlowEnter());
        }
    }

    private IEnumerator FlowEnter() {
        while (true) {
            // With x 1 and xDuration 0.5, the x offset falls by 0.5 per second, whatever the frame
            // rate.
            material.mainTextureOffset = new Vector2(
                material.mainTextureOffset.x - Time.deltaTime * x * xDuration,
                material.mainTextureOffset.y - Time.deltaTime * y * yDuration
            );
            // Yielding 0 resumes the loop on the next frame.
            yield return 0;
        }
    }

    private void OnDisable() {
        if (null != cor) {
            StopCoroutine(cor);
        }
    }

    private void OnDestroy() {
        if (null != cor) {
            StopCoroutine(cor);
        }

        if (material) {
            // The material is left at offset zero instead of wherever the scroll stopped.
            material.mainTextureOffset = Vector2.zero;
        }
    }
}
