/*
 * Keeps at most one transition dialog alive through a static handle. StartLoading shows it only
 * when no dialog is stored. EndLoading either destroys the dialog at once or closes it normally,
 * and clears the handle either way so the next StartLoading can show a fresh one.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class LevelTransitionContext : DialogContext {
	public LevelTransitionContext():base(null) {
	}

	public String Title { get; set; }
}

public class LevelTransitionDialog : Dialog<LevelTransitionContext> {
	[SerializeField]
	Transform kid_bg;

	private static LevelTransitionDialog loadingPanel;

	public static void StartLoading() {
		if (loadingPanel != null) {
			return;
		}

		loadingPanel = (LevelTransitionDialog)DialogUtil.ShowDialogWithContext<LevelTransitionContext>("LevelTransitionDialog", new LevelTransitionContext());
	}

	public static void EndLoading(bool atOnce = false) {
		if (loadingPanel != null) {
			if (atOnce) {
				Destroy(loadingPanel.gameObject);
				loadingPanel = null;
			} else {
				loadingPanel.Close(()=>{}, false);
				loadingPanel = null;
			}
		}
	}

	private float loadingTime;
	private const float maxLoadTime = 30;

	/// <summary>
	/// Returning true consumes the back event, so it does nothing while this dialog is up.
	/// </summary>
	protected override bool HandleBackEvent ()
	{
		return true;
	}

    public override void Show() {
        base.Show();
		loadingTime = Time.unscaledTime;
		// A loop count of -1 with Yoyo pulses the background between its current scale and 1.1
		// forever. OnDestroy kills the tween.
		kid_bg.DOScale(1.1f, 0.7f).SetLoops(-1, LoopType.Yoyo);
    }

	static Action nv = null;

	private void OnDestroy() {
		kid_bg.DOKill();
	}
}
