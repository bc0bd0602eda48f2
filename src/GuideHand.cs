/*
 * Animates an Image by cycling through handsSprites, advancing one frame every animInterval
 * seconds and wrapping to the first; Hide destroys the object.
 */
using UnityEngine;
using UnityEngine.UI;

public class GuideHand : MonoBehaviour
{
    [SerializeField]
    public Sprite[] handsSprites;
    [SerializeField]
    public float animInterval = 0.6f;

    private Image image;
    private float time;
    private int spriteIndex;

    void Start() {
        this.image = base.GetComponent<Image>();
        this.image.sprite = this.handsSprites[this.spriteIndex];
    }

    void Update() {
        this.time += Time.deltaTime;
        if (this.time >= this.animInterval)
        {
            // Resetting to zero drops any leftover time, so a long frame advances only one sprite.
            this.time = 0;
            this.spriteIndex++;
            if (this.spriteIndex >= this.handsSprites.Length)
            {
                this.spriteIndex = 0;
            }
            this.image.sprite = this.handsSprites[this.spriteIndex];
        }
    }

    public void Hide()
    {
        Destroy(this.gameObject);
    }
}
