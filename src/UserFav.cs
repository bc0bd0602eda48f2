/*
 * Keeps two lists of level ids, liked and played, in a lazily created singleton. It loads them
 * from JSON array files under the app's persistent data folder when first used. Every save or
 * removal edits the in-memory list and rewrites its whole file, keeping at most 200 ids. The
 * upload variants also send a log request for the level.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System;
using SimpleJSON;

// 用户喜好
public class UserFav
{
    public const string DIR = "UserFav";
    public const string HISTORY = "history";
    public const string LIKES = "likes";
    public const int MAX_NUM = 200;

    private static UserFav instance;

    string persistentDataPath;

    List<string> historyList = new List<string>();
    List<string> likeList = new List<string>();

    private UserFav()
    {
        persistentDataPath = Application.persistentDataPath;

        Restore(likeList, GetLikesFile());
        Restore(historyList, GetHistoryFile());
    }

    public static UserFav Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new UserFav();
            }
            return instance;
        }
    }

    void Restore(List<string> levelList, string file)
    {
        // Only fills an empty list. A missing file leaves the list empty, and a file that fails to
        // load is deleted, so the next start begins empty.
        if (levelList == null || levelList.Count == 0)
        {
            FileInfo fileInfo = new FileInfo(file);
            if (!fileInfo.Exists)
            {
                return;
            }

            try
            {
                var json = JSONNode.LoadFromFile(fileInfo.FullName);
                if (json != null)
                {
                    JSONArray jsonArray = json.AsArray;
                    for (int i = 0; i < jsonArray.Count; i++)
                    {
                        levelList.Add(jsonArray[i]);
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                fileInfo.Delete();
            }
        }
    }

    // 游玩记录
    public List<string> GetPlayHistory(int num)
    {
        return GetList(historyList, num);
    }

    // 游玩喜欢
    public List<string> GetLikes(int num)
    {
        return GetList(likeList, num);
    }

    public void SavePlayHistoryAndUpload(string levelId, GameObject gameObject)
    {
        SavePlayHistory(levelId);

        // The request is sent even when the id was already in the list.
        var apiUserLogUpload = new ApiUserLogUpload(gameObject);
        apiUserLogUpload.Request((int) VoteType.PlayCount, levelId);
    }

    public void SavePlayHistory(string levelId)
    {
        SaveList(historyList, levelId, GetHistoryFile(), false);
    }

    public void SaveLikesAndUpload(string levelId, GameObject gameObject)
    {
        SaveLikes(levelId);

        var apiUserLogUpload = new ApiUserLogUpload(gameObject);
        apiUserLogUpload.Request((int) VoteType.Like, levelId);
    }

    public void SaveLikes(string levelId)
    {
        SaveList(likeList, levelId, GetLikesFile(), false);
    }
    
    public void DeleteLike(string levelId)
    {
        SaveList(likeList, levelId, GetLikesFile(), true);
    }

    /// <summary>
    /// New ids go to the end, so a longer list returns its last num ids, the newest kept, as a
    /// copy. Otherwise it returns the live list itself, which the caller then shares.
    /// </summary>
    public List<string> GetList(List<string> levelList, int num)
    {
        if(levelList != null && levelList.Count > 0 && levelList.Count > num)
        {
            return levelList.GetRange(levelList.Count - num, num);
        }
        return levelList;
    }

    public void SaveList(List<string> levelList, string levelId, string file, bool isRemove = false)
    {
        // The folder is made whenever the list is empty, which covers the first save when nothing
        // was loaded.
        if (levelList == null ||levelList.Count == 0)
        {
            MakeDir();
        }

        // Adding an id already present, or removing one that is absent, changes nothing but still
        // rewrites the file.
        if (isRemove && levelList.Contains(levelId))
        {
            levelList.Remove(levelId);
        }
        else if (!isRemove && !levelList.Contains(levelId))
        {
            levelList.Add(levelId);
        }
        // Trims from the front: at 201 ids, GetRange(1, 200) drops the oldest one.
        if (levelList.Count > MAX_NUM)
        {
            var list = levelList.GetRange(levelList.Count - MAX_NUM, MAX_NUM);
            levelList.Clear();
            levelList.AddRange(list);
        }

        JSONArray jsonArray = new JSONArray();
        foreach(var id in levelList)
        {
            jsonArray.Add(id);
        }

        jsonArray.SaveToFile(file);
    }

    public string GetDir()
    {
        return persistentDataPath + "/" + DIR;
    }

    public string GetHistoryFile()
    {
        return GetDir() + "/" + HISTORY;
    }

    public string GetLikesFile()
    {
        return GetDir() + "/" + LIKES;
    }

    public void MakeDir()
    {
        DirectoryInfo directoryInfo = new DirectoryInfo(GetDir());
        if (!directoryInfo.Exists)
        {
            directoryInfo.Create();
        }
    }

    // 是否喜欢
    public bool IsLike(string levelId)
    {
        // Reads only the in-memory list, which the constructor loaded from the file.
        return likeList.Contains(levelId);
    }
}
