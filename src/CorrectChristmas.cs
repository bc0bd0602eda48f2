/*
 * Shows a card that flips in with the found clue's sprite, waits, flips away and then destroys
 * itself.
 */
using DG.Tweening;
using UnityEngine;

public class CorrectChristmas : MonoBehaviour {
    public GameObject clueBg;
    public SpriteRenderer clueImg;

    private void Awake()
    {
        // Turning the card 90 degrees on X shows it edge-on, so nothing is visible before SetClue
        // starts.
        clueBg.transform.eulerAngles = new Vector3(90, 0, 0);
        clueImg.sprite = null;
    }

    public void SetClue(Sprite sprite)
    {
        clueImg.sprite = sprite;
        // The timeline is 0.5 s to face the camera, 1.5 s hold and 0.5 s back, so the object is
        // destroyed about 2.5 s after SetClue.
        Sequence seq = DOTween.Sequence();
        seq.Append(clueBg.transform.DORotate(Vector3.zero, 0.5f))
            .AppendInterval(1.5f)
            .Append(clueBg.transform.DORotate(new Vector3(90, 0, 0), 0.5f))
            .OnComplete(()=> {
                Destroy(gameObject);
            });
        seq.Play();
    }
}
