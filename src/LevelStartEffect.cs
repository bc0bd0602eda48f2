/*
 * Plays a level-start countdown as one sequence loop per number, from countDown down to 0. Each
 * loop swaps in a sprite, pops it in from zero scale and fades it in. After the last loop the
 * sequence is killed and LevelStartCountdownEvent is raised, and the GameObject is destroyed 0.1s
 * later. Pause and resume events freeze and unfreeze the sequence through its timeScale.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class LevelStartEffect : MonoBehaviour {
    [SerializeField]
    private int countDown = 3;
    [SerializeField]
    private Image countDownText;
    [SerializeField]
    private Sprite[] Texts;
    [SerializeField]
    private string overString = "GO";

    private Sequence sequence;
    private float scale = 1.2f;
    private float duration = 0.5f;

    private void Start() {
        sequence = DOTween.Sequence();
        // The start sound is scheduled 0.5s after the sequence begins playing.
        sequence.OnPlay(() => {
            Timer.Schedule(0.5f, () => {
                SoundManager.LevelStartSound();
            }, this);
        })
        .AppendCallback(() => {
            // Sprites are picked from the end. With countDown 3 and four sprites, successive loops
            // use indexes 0, 1, 2, 3, so Texts needs at least countDown + 1 entries.
            countDownText.sprite = Texts[Texts.Length - 1 - countDown];
            countDownText.SetNativeSize();
            countDownText.transform.localScale = Vector3.zero;
            // The final step (countDown 0) pops to 1.5 instead of 1.2.
            scale = countDown == 0 ? 1.5f : 1.2f;
            countDownText.transform.DOScale(Vector3.one * scale, duration);
        })
        .Append(countDownText.DOFade(1, 0.5f))
        .AppendInterval(0.5f)
        .AppendCallback(() => {
            // The decrement comes after the hold, so the next loop's first callback shows the next
            // sprite.
            countDown--;
        })
        .OnComplete(() => {
            if (null != sequence) {
                sequence.Kill(false);
                sequence = null;
            }
            GameEvents.LevelStartCountdownEvent.Invoke();

            Timer.Schedule(0.1f, () => {
                Destroy(this.gameObject);
            }, this);
        })
        .SetLoops(countDown + 1)
        .Play();

        // Both listeners are removed in OnDestroy.
        GameEvents.GamePauseEvent.AddListener(Pause);
        GameEvents.GameResumeEvent.AddListener(Resume);
    }

    private void OnDestroy() {
        GameEvents.GamePauseEvent.RemoveListener(Pause);
        GameEvents.GameResumeEvent.RemoveListener(Resume);
    }

    private void Pause() {
        if (null != sequence) {
            // A timeScale of 0 halts the sequence in place without killing it, so Resume continues
            // from the same point.
            sequence.timeScale = 0f;
        }
    }

    private void Resume() {
        if (null != sequence) {
            sequence.timeScale = 1f;
        }
    }

    public void OnClickBlock() {

    }
}
