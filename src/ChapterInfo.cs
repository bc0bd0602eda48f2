/*
 * Builds chapter and hidden-chapter records from JSON configuration nodes. ParseChapterInfo turns
 * one chapter node and its index into a ChapterInfo. It resolves level ids against an
 * already-parsed LevelInfo dictionary, numbers the levels in order and fetches the linked hidden
 * chapter from HideChapterManager. HideChapterInfo.Parse resolves a hidden chapter's level ids
 * against a HideLevelInfo dictionary in the same way. Both parsers need their dictionaries filled
 * before they run.
 */
using System.Collections.Generic;
using SimpleJSON;


public class ChapterInfo
{
    public int Id { get; set; }

    public string Title { get; set; }

    public string Description { get; set; }

    /// <summary>
    /// 剧情的id  用于找到剧情
    /// </summary>
    public int StoryId { get; set; }

    /// <summary>
    /// 关卡列表  如果没有的话使用newModLevel
    /// </summary>
    public LevelInfo[] LevelList { get; set; }

    /// <summary>
    /// This is the number of levels actually kept after any retention-test cap. It equals the
    /// LevelList length when the node has a levels array.
    /// </summary>
    public int LevelCount { get; set; }

    /// <summary>
    /// 最后一章布局后的数量 隐章开启前的count
    /// </summary>
    public int LastLevelCount { get; set; }

    /// <summary>
    /// 隐章 isHidden>0 隐关的数量
    /// </summary>
    public int HideLevelCount { get; set; }

    /// <summary>
    /// 关联隐藏关
    /// </summary>
    public int synopses { get; set; }


    /// <summary>
    /// 新手关
    /// </summary>
    public NewModeLevelInfo NewModeLevelInfo { get; set; }

    /// <summary>
    /// 包含的隐藏关信息
    /// </summary>
    public HideChapterInfo HideChapterInfo { get; set; }


    public static ChapterInfo ParseChapterInfo(Dictionary<int, LevelInfo> levelInfos, JSONNode jsonNode, int index, Dictionary<int, NewModeLevelInfo> newModeLevelInfos)
    {
        // Ids are 1-based, so the chapter at index 0 gets id 1.
        var id = index + 1;
        var title = (string) jsonNode["title"];
        var description = (string) jsonNode["description"];
        int levelCount = 0;
        var storyId = 0;
        // story, hidden_level and hidden_chapter each stay 0 unless the node holds a number. A
        // hidden_level of 0 skips the hidden-level lookup below.
        if (jsonNode["story"].IsNumber)
        {
            storyId = jsonNode["story"].AsInt;
        }

        int hideLevelId = 0;
        //隐藏关
        if (jsonNode["hidden_level"].IsNumber)
        {
            hideLevelId = jsonNode["hidden_level"].AsInt;
        }

        //隐藏章节
        int hideChapterid = 0;
        if (jsonNode["hidden_chapter"].IsNumber)
        {
            hideChapterid = jsonNode["hidden_chapter"].AsInt;
        }

        // A dataCount of -1 means no cap. In retention test mode only the first two chapters are
        // capped, at 4 and 6 levels.
        var dataCount = -1;
        var retentionTestMode = UserStrategy.IsRetentionTestMode();
        if (retentionTestMode)
        {
            if (index == 0)
            {
                dataCount = ConfigController.NewbieLevelLimit1;
            }
            else if (index == 1)
            {
                dataCount = ConfigController.NewbieLevelLimit2;
            }
        }

        var levelArrayInfo = jsonNode["levels"].AsArray;
        LevelInfo[] tempLevelInfos = null;
        if (levelArrayInfo != null)
        {
            levelCount = levelArrayInfo.Count;
            // The cap only trims. A chapter at index 1 with 10 levels keeps 6, and one with 3
            // levels keeps 3.
            if (dataCount > 0)
            {
                if (levelCount > dataCount)
                {
                    levelCount = dataCount;
                }
            }

            tempLevelInfos = new LevelInfo[levelCount];
            for (int j = 0; j < levelCount; j++)
            {
                var levelInfoId = levelArrayInfo[j].AsInt;
                // Each level id must be a key in levelInfos, or the dictionary indexer throws.
                // Order is the 1-based position within this chapter.
                tempLevelInfos[j] = levelInfos[levelInfoId];
                tempLevelInfos[j].Order = j + 1;
            }
        }

        NewModeLevelInfo newModeLevelInfo = null;
        // The hidden level is ordered right after the chapter's levels, so with 6 levels it gets
        // Order 7.
        if (hideLevelId != 0 && newModeLevelInfos.ContainsKey(hideLevelId))
        {
            newModeLevelInfo = newModeLevelInfos[hideLevelId];
            newModeLevelInfo.Order = levelCount + 1;
        }

        return new ChapterInfo
        {
            Id = id,
            Title = title,
            Description = description,
            StoryId = storyId,
            LevelList = tempLevelInfos,
            LevelCount = levelCount,
            NewModeLevelInfo = newModeLevelInfo,
            HideChapterInfo = Singleton<HideChapterManager>.Instance.GetHideChapter(hideChapterid)
        };
    }
}


/// <summary>
/// 隐藏章信息
/// </summary>
public class HideChapterInfo
{
    //Json属性
    public int id { get; set; }

    public int blockChapter { get; set; }

    public string title { get; set; }

    public int type { get; set; }
    public int storyId { get; set; }

    public int synopses { get; set; }


    public int bg { get; set; }
    public string tag { get; set; }


    public HideLevelInfo[] levelInfos { get; set; }


    public int NewModeLevelIndex { get; set; }

    /// <summary>
    /// Every id in the node's levels array must be a key in levelInfos, or the indexer throws. The
    /// other fields come from SimpleJSON's implicit JSONNode conversions, and hidden_level is
    /// stored as NewModeLevelIndex.
    /// </summary>
    public static HideChapterInfo Parse(JSONNode node, Dictionary<int, HideLevelInfo> levelInfos)
    {
        var jsonArray = node["levels"].AsArray;

        var infos = new HideLevelInfo[jsonArray.Count];

        for (int i = 0; i < jsonArray.Count; i++)
        {
            infos[i] = levelInfos[jsonArray[i].AsInt];
        }

        return new HideChapterInfo()
        {
            id = node["id"],
            blockChapter = node["block_chapter"],
            title = node["title"],
            type = node["type"],
            storyId = node["story"],
            synopses = node["synopses"],
            bg = node["bg"],
            tag = node["tag"],
            levelInfos = infos,
            NewModeLevelIndex = node["hidden_level"],
        };
    }
}
