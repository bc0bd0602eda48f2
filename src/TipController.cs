/*
 * Shows one toast at a time. ShowTip kills any running fade and destroys the previous tip, then
 * fades the new one in over 0.2 seconds, holds it for one second, fades it out over 0.5 seconds
 * and destroys it. The static instance is set in Awake so other code can reach it.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class TipController : MonoBehaviour
{
	public static TipController instance;
	public RectTransform tipContainer;
	public GameObject tipPrefab;
	private Sequence tweener;

	private GameObject tip;

	void Awake()
	{
		instance = this;
	}

	public void ShowTip(string message)
	{
		KillTween();
		tip = GameObject.Instantiate(tipPrefab);
		tip.transform.SetParent(tipContainer, false);
        tip.GetComponentInChildren<Text>().text = message;
		tweener = DOTween.Sequence();
		CanvasGroup cg = tip.GetComponent<CanvasGroup>();
		cg.alpha = 0f;
		tweener.Append(cg.DOFade(1f, 0.2f));
		tweener.Append(cg.DOFade(0f, 0.5f).SetDelay(1f));
		tweener.OnComplete(()=>
        {
			Destroy(tip);
            tip = null;
			return;
		});
	}

	void KillTween()
	{
		if (tweener != null)
		{
			tweener.Kill();
			tweener = null;
		}
		if(null!=tip){
			Destroy(tip);
            tip = null;
		}

	}

}
