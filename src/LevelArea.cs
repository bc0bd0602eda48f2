/*
 * Base for level prefabs loaded as LevelArea, holding their choice rectangles.
 */
using UnityEngine;

public class LevelArea : MonoBehaviour
{
    public RectTransform[] choices;
}
