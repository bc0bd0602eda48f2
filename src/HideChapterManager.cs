/*
 * Manages hidden chapters and their levels, loaded from the hide_levels and hide_chapters JSON
 * resources when the object is built. SetHideChapter selects a chapter and reads its saved
 * progress, which must happen before GotoHideLevel, Win or TrySetChapterOrder. Progress is stored
 * in CPlayerPrefs per chapter id as a count of finished levels, and that count is also the index
 * of the next level to play. When a chapter has no levels left, the stored current chapter order
 * moves on to the next chapter.
 */
using UnityEngine;
using SimpleJSON;
using System.Collections.Generic;

public class HideChapterManager : Singleton<HideChapterManager>
{
    /// <summary>
    /// A value of -1 means no hidden chapter is selected; IsHideChapter tests for it.
    /// </summary>
    private int hideChapter = -1;
    /// <summary>
    /// Count of finished levels in the selected chapter, held in memory and written back on win.
    /// </summary>
    private int levelOrder;
    private ChapterInfo chapterInfo;

    private HideChapterInfo hideChapterInfo;

    private Dictionary<int, HideLevelInfo> LevelInfos;
    private Dictionary<int, HideChapterInfo> ChapterInfos;

    public HideChapterManager()
    {
        LevelInfos = new Dictionary<int, HideLevelInfo>();
        ChapterInfos = new Dictionary<int, HideChapterInfo>();
        chapterInfo = new ChapterInfo();
        hideChapterInfo = new HideChapterInfo();
        LoadConfig();
    }

    /// <summary>
    /// Returns the position of the chapter in the dictionary's value enumeration, or -1 when the id
    /// is absent.
    /// </summary>
    public int GetChapterOrder(int id)
    {
        int order = 0;
        foreach (var item in ChapterInfos.Values)
        {
            if (item.id == id)
            {
                return order;
            }
            order++;
        }
        return -1;
    }

    //获取隐藏章节已完成关卡数
    public int GetHideChapterProgress()
    {
        if (hideChapterInfo != null)
        {
            // Defaults to 0 for a chapter that has never been played.
            return CPlayerPrefs.GetInt("hide_chapter_" + hideChapterInfo.id, 0);
        }
        return 0;
    }

    public ChapterInfo GetChapterInfo()
    {
        return chapterInfo;
    }

    //设置关卡完成数
    private void SetHideChapterProgress(int? v = null)
    {
        if (hideChapterInfo == null)
        {
            return;
        }

        // With no argument, saves only when the count has grown, so replaying an earlier level
        // never lowers the stored progress. An explicit value overwrites it unconditionally.
        if (v == null)
        {
            var old = GetHideChapterProgress();
            if (levelOrder > old)
            {
                SaveProgress(hideChapterInfo.id, levelOrder);
            }
        }
        else
        {
            levelOrder = v.Value;
            SaveProgress(hideChapterInfo.id, levelOrder);
        }
    }

    private void SaveProgress(int id, int progress)
    {
        CPlayerPrefs.SetInt("hide_chapter_" + id, progress);
    }

    public HideChapterInfo GetHideChapter(int? id = null)
    {
        int mId = id == null ? hideChapter : id.Value;
        HideChapterInfo info;
        if (ChapterInfos.TryGetValue(mId, out info))
        {
            return info;
        }
        return null;
    }

    public HideLevelInfo GetHideLevel()
    {
        HideLevelInfo[] levels = GetHideLevels();
        int order = GetHideChapterProgress();

        // A progress of 3 returns levels[3]; a progress equal to the level count means the chapter
        // is finished and null is returned.
        if (levels != null && order < levels.Length)
        {
            return levels[order];
        }
        return null;
    }

    public bool GotoHideLevel()
    {
        var hideLevelInfo = GetHideLevel();
        if (hideLevelInfo != null)
        {
            // Chooses the scene by chapter type; the Poster type first builds a LevelInfo from
            // LevelManager by the same id.
            switch (hideChapterInfo.type)
            {
                case 0:
                    SceneNavigator.GotoChristmasLevel(1, hideLevelInfo.id);
                    break;
                case 1:
                    SceneNavigator.GotoHiddenLevel(hideLevelInfo.id, false);
                    break;
                case (int)HiddenLevelType.Poster:
                    var levelInfo = LevelManager.Instance.GetLevelInfo(hideLevelInfo.id);
                    SceneNavigator.GotoLevel(chapterInfo, levelInfo);
                    break;
            }
            return true;
        }
        else
        {
            // With no level left, the stored current order moves to the next chapter. A missing id
            // yields -1 + 1 = 0.
            SetHideChapterCurrentOrder(GetChapterOrder(hideChapterInfo.id) + 1);
        }
        return false;
    }

    //转换成ChapterInfo传入具体玩法地方
    private void SetChapterInfo()
    {
        // Mirrors the hidden chapter into a ChapterInfo with one LevelInfo per hidden level, in
        // the same order, for the HideGame scene.
        int total = hideChapterInfo.levelInfos.Length;
        this.chapterInfo.HideChapterInfo = this.hideChapterInfo;
        this.chapterInfo.StoryId = this.hideChapterInfo.storyId;
        this.chapterInfo.LevelList = new LevelInfo[total];

        for (int i = 0; i < total; i++)
        {
            chapterInfo.LevelList[i] = LevelManager.Instance.GetLevelInfo(hideChapterInfo.levelInfos[i].id);
        }
    }

    private HideLevelInfo[] GetHideLevels()
    {
        HideChapterInfo info;
        if (ChapterInfos.TryGetValue(hideChapter, out info))
        {
            return info.levelInfos;
        }
        return null;
    }

    public void SetHideChapter(int id, int? order = null)
    {
        this.hideChapter = id;

        // The TryGetValue call also replaces hideChapterInfo; an unknown id sets it to null.
        if (IsHideChapter() && ChapterInfos.TryGetValue(hideChapter, out hideChapterInfo))
        {
            levelOrder = GetHideChapterProgress();
            // A chapter that has already been completed restarts at level 0.
            if (levelOrder >= ChapterInfos[id].levelInfos.Length)
            {
                SetHideChapterProgress(0);
            }
            if (hideChapterInfo.type == (int)HiddenLevelType.Poster)
            {
                SetChapterInfo();
            }
        }
        if (order != null)
        {
            SetHideChapterCurrentOrder(order.Value);
        }
    }

    public void TrySetChapterOrder()
    {
        var hideLevelInfo = GetHideLevel();
        if (hideLevelInfo == null)
        {
            SetHideChapterCurrentOrder(GetChapterOrder(hideChapterInfo.id) + 1);
        }
    }

    public void SetHideChapterCurrentOrder(int order)
    {
        // Clamps only the upper end. For example, with 5 chapters an order of 7 is stored as 4.
        order = order >= ChapterInfos.Count ? ChapterInfos.Count - 1 : order;
        CPlayerPrefs.SetInt("hide_chapter_current_order", order);
    }

    public Dictionary<int, HideChapterInfo> GetHideChapters()
    {
        return ChapterInfos;
    }

    public bool IsHideChapter()
    {
        return hideChapter != -1;
    }

    public void Win()
    {
        // Increments levelOrder, then saves it only if it exceeds the stored progress.
        levelOrder++;
        SetHideChapterProgress();
    }

    private void LoadConfig()
    {
        //加载所有关卡
        var levelFile = Resources.Load<TextAsset>("hide_levels");
        var levelNode = JSONNode.Parse(levelFile.text);
        var levels = levelNode["levels"].AsArray;

        for (int i = 0; i < levels.Count; i++)
        {
            var levelData = levels[i];

            // Later entries with a duplicate id overwrite earlier ones, in both levels and
            // chapters.
            var item = HideLevelInfo.Parse(levelData.ToString());
            if (item != null)
            {
                LevelInfos[item.id] = item;
            }
        }

        //加载所有的章节
        var chapterFile = Resources.Load<TextAsset>("hide_chapters");
        var chapterNode = JSONNode.Parse(chapterFile.text);
        var chapters = chapterNode["chapters"].AsArray;

        for (int i = 0; i < chapters.Count; i++)
        {
            var hideChapterData = chapters[i];
            // Chapters are parsed with the level table so they can refer to levels by id.
            var item = HideChapterInfo.Parse(hideChapterData, LevelInfos);
            if (item != null)
            {
                ChapterInfos[item.id] = item;
            }
        }
    }
}
