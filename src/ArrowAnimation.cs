using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ArrowAnimation : MonoBehaviour
{
    [SerializeField] private float tiemr;
    private Image[] arr;
    private Image currenSprite;
    private int index = 0;
    private float darkAlpha = 0.5f;

    private void Start()
    {
        arr = transform.GetComponentsInChildren<Image>();
        foreach (var img in arr)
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
            arr[index % arr.Length].SetAlpha(darkAlpha);
            arr[(++index) % arr.Length].SetAlpha(1);
        }
    }

    private void OnDisable()
    {
        StopCoroutine("Timer");
    }
}
