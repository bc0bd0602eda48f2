/*
 * Wraps a loaded level and creates one PictureAnswer per DiffItem of its picture prefab, in the
 * same order, using each item's anchored position.
 */
using System;
using UnityEngine;

public class GameSession
{
    public GameSession(GameLevel level)
    {
        RawLevel = level;
        Answers = Array.ConvertAll<DiffItem, PictureAnswer>(
            level.PicturePrefab.diffItems,
            x => new PictureAnswer(x.GetComponent<RectTransform>().anchoredPosition));
    }

    public GameLevel RawLevel
    {
        get;
        private set;
    }

    public PictureAnswer[] Answers
    {
        get;
        private set;
    }
}
