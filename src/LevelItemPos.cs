/*
 * Holds a point pair, one position for each picture of a level.
 */
using UnityEngine;

public class LevelItemPos
{
    public Vector2[] Pos { get; set; }
}
