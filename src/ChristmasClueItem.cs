/*
 * Inspector fields for one clue slot: level, clue index, count, found flag, and the text, found
 * marker and image objects it controls.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChristmasClueItem: MonoBehaviour {
    public int levelId;
    /// <summary>
    /// 这是第几个
    /// </summary>
    public int clueId;
    public int count;
    /// <summary>
    /// 找到状态
    /// </summary>
    public bool isFinded;
    public GameObject text;
    public GameObject finded;

    public Image clueImage;
}
