/*
 * Combines a level's id and order from LevelInfo with the picture prefab fetched from
 * StoryAssetsManager by level id. LoadLevel accepts chapterInfo but does not read it.
 */
using UnityEngine;

public class GameLevel
{
    public int Id
    {
        get;
        private set;
    }

    public int LevelOrder
    {
        get;
        private set;
    }

    public PictureArea PicturePrefab
    {
        get;
        private set;
    }

    public static GameLevel LoadLevel(
        ChapterInfo chapterInfo,
        LevelInfo levelInfo)
    {
        return new GameLevel()
        {
            Id = levelInfo.Id,
            LevelOrder = levelInfo.Order,
            PicturePrefab = MonoSingleton<StoryAssetsManager>
                .Instance.GetPictureAreaPrefab(levelInfo.Id)
        };
    }
}
