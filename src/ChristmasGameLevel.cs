/*
 * Turns a parsed level info into a playable level by copying its id and chapter order and loading
 * the picture prefab from Resources.
 */
using UnityEngine;

public class ChristmasGameLevel {

    public int Id { get; private set; }
    /// <summary>
    /// 某章节某关
    /// </summary>
    public int LevelOrder { get; private set; }
    public ChristmasGameArea PicturePrefab { get; private set; }

    /// <summary>
    /// Only levelInfo is read; Id and Order are copied from it, and Order is whatever the chapter
    /// parse assigned.
    /// </summary>
    public static ChristmasGameLevel LoadLevel(ChristmasChapterInfo chapterInfo, ChristmasLevelInfo levelInfo)
    {
        return new ChristmasGameLevel()
        {
            Id = levelInfo.Id,
            LevelOrder = levelInfo.Order,
            PicturePrefab = GetPictureAreaPrefab(levelInfo.Id)
        };
    }

    private static ChristmasGameArea GetPictureAreaPrefab(int levelId)
    {
        // Example: level id 5 loads Christmas/Levels/Level_005. Resources.Load returns null when
        // no matching asset exists, leaving PicturePrefab null.
        string resId = string.Format("Christmas/Levels/Level_{0:000}", levelId);
        return Resources.Load<ChristmasGameArea>(resId);
    }
}
