/*
 * Loads story and level assets from Resources by id, formatting each id as three digits, so 7
 * gives paths like Levels/Level_007. Most textures are read from byte assets and decoded at
 * runtime, while story covers come from an assigned array.
 */
using UnityEngine;
using UnityEngine.Video;
using LitJson;

public class StoryAssetsManager : MonoSingleton<StoryAssetsManager>
{
    public Texture2D[] storyCovers;

    public PictureArea GetPictureAreaPrefab(int levelId)
    {
        string path = string.Format("Levels/Level_{0:000}", levelId);
        return Resources.Load<PictureArea>(path);
    }

    public LevelArea GetNewModePictureAreaPrefab(int levelId)
    {
        string path = string.Format("NewModeLevels/Level_{0:000}", levelId);
        return Resources.Load<LevelArea>(path);
    }

    public Texture2D GetLevelPicture(int levelId)
    {
        string path = string.Format("Pictures/Pic_{0:000}", levelId);
        return LoadTexture2D(path, false);
    }

    public Texture2D GetStoryCover(int storyId)
    {
        // Story ids are 1-based; any id outside 1 to the array length returns null.
        int index = storyId - 1;
        if (index < storyCovers.Length && index >= 0)
        {
            return storyCovers[index];
        }
        return null;
    }

    public Texture2D GetHideChapterStory(int hideChapterId)
    {
        string path = string.Format("HideChapter/story_{0:000}", hideChapterId);
        return LoadTexture2D(path);
    }

    public Texture2D GetHideChapterCover(int hideChapterId)
    {
        string path = string.Format("HideChapter/cover_{0:000}", hideChapterId);
        return LoadTexture2D(path);
    }

    public Sprite GetHideChapterBg(int hideChapterId)
    {
        int id = hideChapterId;
        // Ids above 5 cycle through the five backgrounds: 7 gives (6 % 5) + 1 = 2, and 10 gives 5.
        if (id > 5)
        {
            id = (hideChapterId - 1) % 5 + 1;
        }
        string path = string.Format("HideChapter/oblong_{0:000}", id);
        return Resources.Load<Sprite>(path);
    }

    public Texture2D GetStoryClueCharacter(int storyId)
    {
        var path = string.Format("StoryUI/clue_{0:000}", storyId);
        return LoadTexture2D(path);
    }

    public Texture2D GetStoryFailCharacter(int storyId)
    {
        var path = string.Format("StoryUI/fail_{0:000}", storyId);
        return LoadTexture2D(path);
    }

    public Texture2D GetStoryWinCharacter(int storyId, bool isEndingLevel, bool isNewModeFinish = false)
    {
        string path = null;
        // The hidden ending applies only to story 20 after the new mode is finished, and it takes
        // precedence over the ending-level variant.
        if (isNewModeFinish && storyId == 20)
        {
            path = string.Format("Characters/Ending_{0:000}_hidden", storyId);
        }
        else if(isEndingLevel)
        {
            path = string.Format("Characters/Ending_{0:000}_w", storyId);
        }
        else
        {
            path = string.Format("Characters/Ending_{0:000}", storyId);
        }
        return LoadTexture2D(path);
    }

    /// <summary>
    /// The 2 by 2 size is a placeholder, because LoadImage resizes the texture to the decoded
    /// image. hasAlpha selects RGBA32 or RGB24, and level pictures pass false.
    /// </summary>
    Texture2D LoadTexture2D(string path, bool hasAlpha = true)
    {
        TextAsset bytes = Resources.Load<TextAsset>(path);
        Texture2D image = new Texture2D(2, 2, hasAlpha ? TextureFormat.RGBA32 : TextureFormat.RGB24, false);
        image.LoadImage(bytes.bytes);
        return image;
    }

    public GameObject GetAnswerPrefab(int levelId)
    {
        string path = string.Format("NewModeAnswers/Answer_{0:000}", levelId);
        return Resources.Load<GameObject>(path);
    }

    public Texture2D GetQuestionPicture(int levelId)
    {
        string path = string.Format("Pictures/{0:000}_question", levelId);
        // Unlike the other textures, question pictures load directly as Texture2D assets.
        return Resources.Load<Texture2D>(path);
    }
}
