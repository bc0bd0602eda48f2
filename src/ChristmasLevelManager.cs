/*
 * Lazy singleton that, on first access, parses the level and chapter JSON from Resources and
 * restores progress from PlayerPrefs. Levels are parsed before chapters because chapters look
 * their levels up by id. CurrentChapter and CurrentLevel are 1-based positions: a chapter number
 * and a level order inside that chapter. PassedChapter and PassedLevel record the furthest
 * progress. The Set methods and Win change these values and save every change to PlayerPrefs.
 */
using SimpleJSON;
using System.Collections.Generic;
using UnityEngine;

public class ChristmasLevelManager
{
    /// <summary>
    /// Created on the first read of Instance; constructing it reads the resources and the saved
    /// progress.
    /// </summary>
    private static ChristmasLevelManager instance;
    //LevelId与LevelInfo
    private Dictionary<int, ChristmasLevelInfo> levelInfos = new Dictionary<int, ChristmasLevelInfo>();
    //Lesson与ChapterInfo
    public Dictionary<int, ChristmasChapterInfo> chapterInfos = new Dictionary<int, ChristmasChapterInfo>();

    private ChristmasLevelManager()
    {
        // The config is loaded before progress is read, so the chapter lookups made later find
        // their data.
        LoadLevelConfig();

        // Passed values default to 0, meaning nothing cleared yet; current values default to 1,
        // the first chapter and level.
        PassedLevel = PlayerPrefs.GetInt("christmas_passed_lvl");
        CurrentLevel = PlayerPrefs.GetInt("christmas_current_lvl", 1);
        PassedChapter = PlayerPrefs.GetInt("christmas_passed_chapter");
        CurrentChapter = PlayerPrefs.GetInt("christmas_current_chapter", 1);
    }

    public static ChristmasLevelManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new ChristmasLevelManager();
            }
            return instance;
        }
    }

    /// <summary>
    /// 关卡数
    /// </summary>
    public int LevelCount{ get; private set; }
    /// <summary>
    /// 达到的最大关卡，需要与CurrentLevel取Min
    /// 在无章节时代用这个字段，CurrentLevel可能会大于PassedLevel
    /// </summary>
    public int PassedLevel { get; private set; }
    /// <summary>
    /// 当前关卡
    /// </summary>
    public int CurrentLevel { get; private set; }
    /// <summary>
    /// 章节数
    /// </summary>
    public int ChapterCount { get; set; }
    /// <summary>
    /// 当前章节
    /// </summary>
    public int CurrentChapter { get; private set; }
    /// <summary>
    /// 达到的最大章节，如果某个章节通过了最后一关，更新PassedChapter，否则更新PassedLevel
    /// </summary>
    public int PassedChapter { get; private set; }

    /// <summary>
    /// Duplicate level ids overwrite earlier entries, so LevelCount counts distinct ids. Chapter
    /// parsing needs levelInfos already filled.
    /// </summary>
    public void LoadLevelConfig()
    {
        TextAsset levelsText = Resources.Load<TextAsset>("Christmas/levels_christmas");
        JSONNode root = JSON.Parse(levelsText.text);
        JSONArray levelsArray = root["levels"].AsArray;
        for (int i = 0; i < levelsArray.Count; i++)
        {
            JSONNode levelNode = levelsArray[i];
            ChristmasLevelInfo levelInfo = ChristmasLevelInfo.Parse(levelNode);
            if (levelInfo != null)
            {
                this.levelInfos[levelInfo.Id] = levelInfo;
            }
        }
        LevelCount = this.levelInfos.Count;

        TextAsset chaptersText = Resources.Load<TextAsset>("Christmas/chapters_christmas");
        JSONNode chaptersRoot = JSON.Parse(chaptersText.text);
        JSONArray chaptersArray = chaptersRoot["chapters"].AsArray;
        for (int i = 0; i < chaptersArray.Count; i++)
        {
            JSONNode chapterNode = chaptersArray[i];
            // The loop index i becomes chapter id i + 1, so chapter keys run from 1 to
            // ChapterCount without gaps.
            ChristmasChapterInfo chapterInfo = ChristmasChapterInfo.ParseChapterInfo(this.levelInfos, chapterNode, i);
            if (chapterInfo != null)
            {
                this.chapterInfos[chapterInfo.Id] = chapterInfo;
            }
        }
        ChapterCount = this.chapterInfos.Count;
    }

    /// <summary>
    /// 指定当前任务及关卡
    /// </summary>
    public void SetCurrentLevel(int chapterOrder, int levelOrder)
    {
        SetCurrentChapter(chapterOrder);
        if (CurrentLevel != levelOrder)
        {
            CurrentLevel = levelOrder;
            PlayerPrefs.SetInt("christmas_current_lvl", CurrentLevel);
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// 指定当前任务
    /// </summary>
    public void SetCurrentChapter(int chapterOrder)
    {
        if (CurrentChapter != chapterOrder)
        {
            CurrentChapter = chapterOrder;
            PlayerPrefs.SetInt("christmas_current_chapter", CurrentChapter);
            PlayerPrefs.Save();
        }
    }

    public ChristmasGameLevel GetLevel(ChristmasChapterInfo chapterInfo, ChristmasLevelInfo levelInfo)
    {
        return ChristmasGameLevel.LoadLevel(chapterInfo, levelInfo);
    }

    public ChristmasGameSession CreateSession(ChristmasChapterInfo chapterInfo, ChristmasLevelInfo levelInfo)
    {
        return new ChristmasGameSession(GetLevel(chapterInfo, levelInfo));
    }

    public ChristmasChapterInfo GetCurrentChapter()
    {
        return GetChapter(CurrentChapter);
    }

    public ChristmasChapterInfo GetChapter(int chapter)
    {
        if (chapterInfos.ContainsKey(chapter))
        {
            return chapterInfos[chapter];
        }
        return null;
    }

    /// <summary>
    /// chapterInfo must be non-null; an order outside 1 to LevelList.Length returns null. For
    /// example, order 1 returns LevelList[0].
    /// </summary>
    public ChristmasLevelInfo GetLevelInfo(ChristmasChapterInfo chapterInfo, int levelOrder)
    {
        if (levelOrder > 0 && levelOrder <= chapterInfo.LevelList.Length)
        {
            return chapterInfo.LevelList[levelOrder - 1];
        }
        return null;
    }

    public ChristmasLevelInfo GetCurrentLevelInfo()
    {
        // GetChapter returns null for an unknown chapter, and that null is passed straight into
        // GetLevelInfo.
        return GetLevelInfo(GetChapter(CurrentChapter), CurrentLevel);
    }

    /// <summary>
    /// Numbers levels as if every chapter held ten: chapter 3, level 4 gives 24.
    /// </summary>
    public int GetDisplayLevel()
    {
        return (Instance.CurrentChapter - 1) * 10 + Instance.CurrentLevel;
    }

    public int GetPassedDisplayLevel()
    {
        // Same rule applied to the passed progress: PassedChapter 1 with PassedLevel 5 gives 15.
        return PassedChapter * 10 + PassedLevel;
    }
    
    public string GetNextChapterTitle()
    {
        // Returns the title of the current chapter. Win calls this after advancing CurrentChapter,
        // so it yields the next chapter's title there.
        ChristmasChapterInfo chapterInfo = this.GetCurrentChapter();
        if (chapterInfo != null)
        {
            return chapterInfo.Title;
        }
        return string.Empty;
    }

    /// <summary>
    /// Example with 3 levels per chapter, CurrentChapter 2, PassedChapter 1, CurrentLevel 3 and
    /// PassedLevel 2. PassedLevel becomes 3. Because the last level is cleared, PassedChapter
    /// becomes 2, PassedLevel resets to 0, CurrentChapter becomes 3 and CurrentLevel becomes 1. If
    /// ChapterCount is 2, CurrentChapter wraps to 1 instead.
    /// </summary>
    public void Win()
    {
        //记录无章节时代最大关卡数
        if (CurrentChapter == PassedChapter + 1 && PassedLevel < CurrentLevel)
        {
            PassedLevel = CurrentLevel;
        }

        // The chapterInfos indexer throws if CurrentChapter has no loaded chapter.
        if (CurrentLevel < chapterInfos[CurrentChapter].LevelList.Length)
        {
            //未通关此章节
            CurrentLevel++;
        }
        else if (CurrentLevel == chapterInfos[CurrentChapter].LevelList.Length)
        {
            //已通关此章节
            //如果是新通关
            if (PassedChapter < CurrentChapter)
            {
                PassedChapter = CurrentChapter;
                
                // Reset because PassedLevel counts progress inside the chapter that follows.
                PassedLevel = 0;
            }
            
            CurrentChapter++;
            // After the last chapter, play wraps to chapter 1 and no next title is recorded.
            if (CurrentChapter > ChapterCount)
            {
                CurrentChapter = 1;
            }
            else
            {
                PlatformUtils.RecordNextChapterTitle(GetNextChapterTitle());
            }
            CurrentLevel = 1;
        }

        // All four progress values are saved on every win, including those that did not change.
        PlayerPrefs.SetInt("christmas_current_lvl", CurrentLevel);
        PlayerPrefs.SetInt("christmas_current_chapter", CurrentChapter);
        PlayerPrefs.SetInt("christmas_passed_lvl", PassedLevel);
        PlayerPrefs.SetInt("christmas_passed_chapter", PassedChapter);
        PlayerPrefs.Save();
    }
}
