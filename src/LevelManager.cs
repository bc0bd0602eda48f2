/*
 * Keeps one shared store of puzzle configuration and player progress. On first access it reads the
 * extra-mode levels, then the authors, levels and chapters from bundled JSON resources. It pairs
 * chapters to share level totals and restores the saved chapter and level, moving past a finished
 * chapter if needed. Win moves the position forward and writes all four progress values back to
 * preferences. The getters turn chapter and level positions into level records and game-wide
 * numbers.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using SimpleJSON;

public class LevelManager
{
    /// <summary>
    /// Created on the first read of Instance and never replaced, so every caller shares the same
    /// loaded dictionaries and progress.
    /// </summary>
    private static LevelManager instance;
    
    /// <summary>
    /// Level records keyed by their id; a later entry with the same id replaces an earlier one.
    /// </summary>
    public Dictionary<int, LevelInfo> levelInfos = new Dictionary<int, LevelInfo>();

    /// <summary>
    /// Chapters keyed by their own Id; GetLevelOrderInGame looks them up as 1, 2, 3 up to the given
    /// chapter.
    /// </summary>
    public Dictionary<int, ChapterInfo> chapterInfos =
            new Dictionary<int, ChapterInfo>();
    
    public Dictionary<int, NewModeLevelInfo> newModeLevelInfos = new Dictionary<int, NewModeLevelInfo>();

    public int LevelCount { get; private set; }
    /// <summary>
    /// Number of levels won in the chapter after PassedChapter, the first one not fully passed; it
    /// is reset to 0 whenever a chapter is completed.
    /// </summary>
    public int PassedLevel { get; private set; }
    public int CurrentLevel { get; private set; }
    public int ChapterCount { get; set; }
    public int CurrentChapter { get; private set; }
    public int CurrentHiddenLevel { get; set; }
   
    public int PassedChapter { get; private set; }

    private string[] failureTitles;
    private string[] FailureTitles
    {
        get
        {
            // Built once on first use and reused by every later call.
            if (failureTitles == null)
            {
                failureTitles = new string[] {
                "Why don't you believe me?",
                "I’m concentrated on our love. OK?",
                "How can I fall in love with others?",
                "Is our love so fragile?",
                "We're gonna be together forever!",
                "You do me wrong.",
                "I am so upset!",
                "You should apologize to me!",
                "I can't betray our feelings.",
                "Leave me alone!"
                };
            }
            return failureTitles;
        }
    }

    private string[] winTitles;
    private string[] WinTitles
    {
        get
        {
            if (winTitles == null)
            {
                winTitles = new string[]{
                    "I wouldn't lie to you again!",
                    "Please forgive me!",
                    "I am so sorry.",
                    "It's all my fault.",
                    "My darling, I’m wrong.",
                    "I feel very guilty.",
                    "Sorry, I hurt your heart.",
                    "Take a chance on me!",
                    "Give me one more chance.",
                    "Can we be as close as ever?",
                    "I won't betray our love again.",
                    "All explanations are pale.",
                    "I didn't do it on pupose.",
                    "Don't get angry, please!",
                    "I sincerely apologize to you!"
                };
            }
            return winTitles;
        }
    }
    
    public static LevelManager Instance
    {
        get
        {
            if (instance == null)
            {
                // Construction loads all configuration, so the first access pays for the resource
                // reads.
                instance = new LevelManager();
            }
            return instance;
        }
    }

    private LevelManager()
    {
        Singleton<HideChapterManager>.Instance.IsHideChapter();
        // New-mode levels must be loaded first, because chapter parsing in LoadLevelConfig
        // receives the newModeLevelInfos dictionary.
        LoadNewModeLevelConfig();
        LoadLevelConfig();

        // Missing keys give 0 for the passed values and 1 for the current ones, so a new player
        // starts at chapter 1, level 1.
        PassedLevel = PlayerPrefs.GetInt("passed_lvl");
        CurrentLevel = PlayerPrefs.GetInt("current_lvl", 1);
        PassedChapter = PlayerPrefs.GetInt("passed_chapter");
        CurrentChapter = PlayerPrefs.GetInt("current_chapter", 1);

        // A saved chapter beyond the loaded chapter count restarts play at chapter 1, level 1.
        if (CurrentChapter > ChapterCount)
        {
            CurrentChapter = 1;
            CurrentLevel = 1;
        }
        else
        {
            ChapterInfo currentChapterInfo = GetCurrentChapter();
            int levelCount = currentChapterInfo.LevelList.Length;
            // A saved level past the chapter's end means its last level was won, so the chapter is
            // marked passed and play moves on, except on the last chapter. These corrected values
            // are not written to preferences here.
            if (CurrentLevel > levelCount && CurrentChapter < ChapterCount)
            {
                if (PassedChapter < CurrentChapter)
                {
                    PassedChapter = CurrentChapter;
                    PassedLevel = 0;
                }
                CurrentChapter++;
                CurrentLevel = 1;
            }
        }

        // Reports the game-wide number of the furthest passed level and the total level count once
        // progress is restored.
        PlatformUtils.RecordMaxPassedLevel(GetPassedDisplayLevel());
        PlatformUtils.RecordMaxLevelCount(LevelCount);
    }
    
    public void LoadLevelConfig()
    {
        Dictionary<int, AuthorInfo> authorInfoMap = new Dictionary<int, AuthorInfo>();
        TextAsset textAsset = Resources.Load<TextAsset>("authors");
        JSONNode allAuthors = JSON.Parse(textAsset.text).AsArray;
        for (int i = 0; i < allAuthors.Count; i++) {
            JSONNode authorInfo = allAuthors[i];
            AuthorInfo author = AuthorInfo.Parse(authorInfo);
            // Authors are keyed by the level they belong to; for duplicates the last entry wins.
            authorInfoMap[author.LevelId] = author;
        }

        TextAsset levelsText = Resources.Load<TextAsset>("levels");
        JSONNode allLevels = JSON.Parse(levelsText.text);
        JSONArray levelsArray = allLevels["levels"].AsArray;
        for (int i = 0; i < levelsArray.Count; i++)
        {
            JSONNode levelNode = levelsArray[i];
            LevelInfo levelInfo = LevelInfo.Parse(levelNode);
            // Entries the parser rejects are skipped, and a level without an author entry gets no
            // author assigned here.
            if (levelInfo != null) {
                levelInfos[levelInfo.Id] = levelInfo;
                if (authorInfoMap.ContainsKey(levelInfo.Id)) {
                    levelInfo.Author = authorInfoMap[levelInfo.Id];
                }
            }
        }

        // Counts distinct level ids, not array entries.
        LevelCount = levelInfos.Count;

        TextAsset text = Resources.Load<TextAsset>("chapters");
        JSONNode configNode = JSON.Parse(text.text);
        JSONArray chapterArray = configNode["chapters"].AsArray;
         
        for (int i = 0; i < chapterArray.Count; i++)
        {
            JSONNode chapterNode = chapterArray[i];
            // The array index and both level dictionaries are passed in, so levels and new-mode
            // levels must already be loaded.
            ChapterInfo chapterInfo = ChapterInfo.ParseChapterInfo(levelInfos, chapterNode, i,newModeLevelInfos);                        
            if (chapterInfo != null)
            {
                chapterInfos[chapterInfo.Id] = chapterInfo;
            }
        }

        // Walks the chapters in the dictionary's enumeration order and pairs each even position
        // with the next one. Both chapters of a pair get the pair's total as HideLevelCount, and
        // the second also stores the first's size in LastLevelCount. Example: chapters of 10 and
        // 12 levels both get 22, with LastLevelCount 0 and 10. An unpaired final chapter keeps its
        // parsed values.
        int lastChapterKey = -1;
        int chapterCount = 0;
        foreach (KeyValuePair<int, ChapterInfo> pair in chapterInfos)
        {
            if (chapterCount % 2 == 0)
            {
                lastChapterKey = pair.Key;
            }
            else
            {
                ChapterInfo chapterInfo = pair.Value;
                ChapterInfo lastChapterInfo = chapterInfos[lastChapterKey];
                int hideLevelCount = chapterInfo.LevelCount + lastChapterInfo.LevelCount;
                chapterInfo.HideLevelCount = hideLevelCount;
                lastChapterInfo.HideLevelCount = hideLevelCount;

                chapterInfo.LastLevelCount = lastChapterInfo.LevelCount;
                lastChapterInfo.LastLevelCount = 0;
            }
            chapterCount++;
        }

        // Counts only the chapters the parser accepted.
        ChapterCount = chapterInfos.Count;
    }
    
    public void LoadNewModeLevelConfig()
    {
        TextAsset text = Resources.Load<TextAsset>("newmode_levels");
        JSONNode configNode = JSON.Parse(text.text);
        JSONArray NewModeLevelsJsonArray = configNode["levels"].AsArray;

        for (int i = 0; i < NewModeLevelsJsonArray.Count; i++)
        {
            JSONNode newModeLevelInfoNode = NewModeLevelsJsonArray[i];
            NewModeLevelInfo newModeLevelInfo = NewModeLevelInfo.Parse(newModeLevelInfoNode);
            if (newModeLevelInfo != null)
            {
                newModeLevelInfos[newModeLevelInfo.Id] = newModeLevelInfo;
            }
        }
    }

    public string GetRandomFailureTitle()
    {
        // Random.Range with int bounds excludes the upper bound, so the index always falls inside
        // the array.
        int randomPos = UnityEngine.Random.Range(0, FailureTitles.Length);
        return FailureTitles[randomPos];
    }

    public string GetRandomWinTitle()
    {
        int randomPos = UnityEngine.Random.Range(0, WinTitles.Length);
        return WinTitles[randomPos];
    }

    public void Win()
    {

        // Only the frontier chapter, the one after the last fully passed chapter, raises
        // PassedLevel. Wins while replaying earlier chapters leave it unchanged, and a replayed
        // lower level never lowers it.
        if (CurrentChapter == PassedChapter + 1)
        {
            if (PassedLevel < CurrentLevel)
            {
                PassedLevel = CurrentLevel;
                PlatformUtils.RecordMaxPassedLevel(GetDisplayLevel());
            }
        }
        // Example: in a chapter of 8 levels, winning level 5 moves to level 6, and winning level 8
        // completes the chapter. A level above the list length matches neither branch, so only the
        // save below runs.
        if (CurrentLevel < chapterInfos[CurrentChapter].LevelList.Length)
        {
            CurrentLevel++;
        }
        else if (CurrentLevel == chapterInfos[CurrentChapter].LevelList.Length)    //只有当全部关卡都完成，才更新所完成的集数
        {
            // PassedLevel resets to 0 because it counts levels inside the new frontier chapter.
            if (PassedChapter < CurrentChapter)
            {
                PassedChapter = CurrentChapter;
                PassedLevel = 0;
            }
            CurrentChapter++;
            // After the last chapter, play wraps to chapter 1 and no next-chapter title is
            // recorded.
            if (CurrentChapter > ChapterCount)
            {
                CurrentChapter = 1;
            }
            else
            {
                // CurrentChapter has already been advanced, so this records the title of the
                // chapter just entered.
                PlatformUtils.RecordNextChapterTitle (GetNextChapterTitle ());
            }

            CurrentLevel = 1;
            UserStrategy.RecordLeftClueCount(UserStrategy.GetCurChapterClueCount());

        }
        // All four values are written on every win, including any corrections the constructor
        // made.
        PlayerPrefs.SetInt("current_lvl", CurrentLevel);
        PlayerPrefs.SetInt("current_chapter", CurrentChapter);
        PlayerPrefs.SetInt("passed_lvl", PassedLevel);
        PlayerPrefs.SetInt("passed_chapter", PassedChapter);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Takes a chapter key and a 1-based level order without checking their range; an out-of-range
    /// level is still stored, and GetCurrentLevelInfo then returns null for it.
    /// </summary>
    public void SetCurrentLevel(int chapterOrder, int levelOrder)
    {
        SetCurrentChapter(chapterOrder);
        if (CurrentLevel != levelOrder) 
        {
            CurrentLevel = levelOrder;
            PlayerPrefs.SetInt("current_lvl", CurrentLevel);
            PlayerPrefs.Save();
        }
    }

    public void SetCurrentChapter(int chapterOrder) 
    {
        // Saves only when the value changes, and leaves CurrentLevel untouched.
        if (CurrentChapter != chapterOrder) 
        {
            CurrentChapter = chapterOrder;
            PlayerPrefs.SetInt("current_chapter", CurrentChapter);
            PlayerPrefs.Save();
        }
    }

    public GameLevel GetLevel(ChapterInfo chapterInfo, LevelInfo levelInfo)
    {
        return GameLevel.LoadLevel(chapterInfo, levelInfo);
    }
    
    public GameSession CreateSession(ChapterInfo chapterInfo, LevelInfo levelInfo)
    {
        return new GameSession(GetLevel(chapterInfo, levelInfo));
    }
    
    public NewModeGameLevel GetNewModeLevel(NewModeLevelInfo levelInfo)
    {
        return NewModeGameLevel.LoadLevel(levelInfo);
    }
    
    public NewModeGameSession CreateNewModeSession(NewModeLevelInfo levelInfo)
    {
        return new NewModeGameSession(GetNewModeLevel(levelInfo));
    }

    public ChapterInfo GetCurrentChapter()
    {
        return GetChapter(CurrentChapter);
    }

    public ChapterInfo GetChapter(int chapter)
    {
        if (chapterInfos.ContainsKey(chapter))
        {
            return chapterInfos[chapter];
        }
        return null;
    }

    public LevelInfo GetLevelInfo(int levelKey)
    {
        LevelInfo levelInfo;
        if (levelInfos.TryGetValue(levelKey, out levelInfo))
        {
            return levelInfo;
        }
        return null;
    }
    
    public LevelInfo GetLevelInfo(ChapterInfo chapterInfo, int levelOrder)
    {
        // Level orders are 1-based while the list is 0-based; orders outside 1 to the list length
        // give null.
        if (levelOrder > 0 && levelOrder <= chapterInfo.LevelList.Length)
        {
            return chapterInfo.LevelList[levelOrder -1];
        }
        return null;
    }
    
    public NewModeLevelInfo GetNewModeLevelInfo(int newModeId)
    {
        if (newModeLevelInfos.ContainsKey(newModeId))
        {
            return newModeLevelInfos[newModeId];
        }
        return null;
    }
    
    public LevelInfo GetCurrentLevelInfo()
    {
        return GetLevelInfo(GetChapter(CurrentChapter), CurrentLevel);
    }

    public int GetDisplayLevel()
    {
        return GetLevelOrderInGame(CurrentChapter, CurrentLevel);
    }

    /// <summary>
    /// PassedLevel belongs to chapter PassedChapter + 1. With chapters of 10 and 12 levels,
    /// PassedChapter 2 and PassedLevel 0 give 22, the last level of chapter 2.
    /// </summary>
    public int GetPassedDisplayLevel()
    {
        return GetLevelOrderInGame(PassedChapter + 1, PassedLevel);
    }

    /// <summary>
    /// Adds the LevelCount of every earlier chapter to the level order, so chapter 1 adds nothing.
    /// Example: with chapters of 10 and 12 levels, chapter 3 level 4 gives 10 + 12 + 4 = 26.
    /// </summary>
    public int GetLevelOrderInGame(int chapter, int level)
    {
        int result = 0;
        for (int i = 1; i < chapter; i++)
        {
            result += chapterInfos[i].LevelCount;
        }
        return result + level;
    }

    public string GetNextChapterTitle ()
    {
        ChapterInfo chapter = GetCurrentChapter ();
        if (chapter != null) {
            return chapter.Title;
        }
        // An unknown current chapter yields an empty title.
        return string.Empty;
    }

}
