/*
 * Bundles a level info with its id and the picture-area prefab that StoryAssetsManager returns for
 * that id. Outside code sets these read-only properties through LoadLevel.
 */
using UnityEngine;

public class NewModeGameLevel
{
    public int Id { get; private set; }

    public NewModeLevelInfo LevelInfo { get; private set; }

    public LevelArea PicturePrefab { get; private set; }

    public static NewModeGameLevel LoadLevel(NewModeLevelInfo levelInfo)
    {
        return new NewModeGameLevel
        {
            Id = levelInfo.Id,
            LevelInfo = levelInfo,
            PicturePrefab = MonoSingleton<StoryAssetsManager>.Instance.GetNewModePictureAreaPrefab(levelInfo.Id)
        };
    }
}
