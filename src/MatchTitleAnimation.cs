/*
 * Animates trailing dots on a Text. Start captures the original text, then every tiemr seconds
 * appends ".", "..", "..." or nothing in turn. OnDisable stops the coroutine, and OnEnable
 * restarts it once Start has run.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class MatchTitleAnimation : MonoBehaviour {
   
    public float tiemr = 0.4f; // 0.4s切
    private int index;
    private Text titleInfo;
    private string title;
    private string[] dots;
    private string[] titleText;

    private void Start() {
        titleInfo = GetComponent<Text>();
        title = titleInfo.text;
        dots = new string[4] {".","..","...",string.Empty };
        StartCoroutine("Timer");
    }

    IEnumerator Timer() {
        while (true) {
            yield return new WaitForSeconds(tiemr);
            // The pre-increment makes the first tick show ".." (index 1), followed by "...", no
            // dots, and ".".
            titleInfo.text = title + dots[(++index) % dots.Length];
        }
    }

    private void OnEnable() {
        // titleInfo is still null on the first enable, which comes before Start; Start starts the
        // coroutine itself, so it does not run twice.
        if (titleInfo != null) {
            StartCoroutine("Timer");
        }
    }

    private void OnDisable() {
        StopCoroutine("Timer");
    }
}
