/*
 * Builds one chapter from its JSON node. It links the chapter to level infos that were already
 * parsed, looking each one up by id, and numbers them in list order.
 */
using SimpleJSON;
using System.Collections.Generic;

public class ChristmasChapterInfo
{
    public int Id { get; set; }
    public string Title { get; set; }
    public string Description { get; set; }
    public int StoryId { get; set; }
    public ChristmasLevelInfo[] LevelList { get; set; }

    public static ChristmasChapterInfo ParseChapterInfo(Dictionary<int, ChristmasLevelInfo> levelInfos, JSONNode jsonNode, int index)
    {
        // The chapter id comes from the array position, not from the JSON, so the first chapter in
        // the file is 1.
        int id = index + 1;
        string title = (string)jsonNode["title"];
        string desc = (string)jsonNode["description"];
        int storyId = 0;
        // If story is missing or not a number, StoryId stays 0.
        if(jsonNode["story"].IsNumber)
        {
            storyId = jsonNode["story"].AsInt;
        }
        JSONArray levels = jsonNode["levels"].AsArray;
        ChristmasLevelInfo[] levelInfoArray = null;
        // LevelList stays null when AsArray yields null.
        if (levels != null)
        {
            levelInfoArray = new ChristmasLevelInfo[levels.Count];
            for (int i = 0; i < levels.Count; i++)
            {
                int levelId = levels[i].AsInt;
                // The dictionary indexer throws for a level id that the levels file did not
                // define.
                levelInfoArray[i] = levelInfos[levelId];
                // Order is written onto the shared level object, so ids [7, 3] give level 7 the
                // order 1 and level 3 the order 2; a level listed in two chapters keeps the order
                // from the chapter parsed last.
                levelInfoArray[i].Order = i + 1;
            }
        }

        return new ChristmasChapterInfo() { Id = id, Title = title, Description = desc, StoryId = storyId, LevelList = levelInfoArray };
    }
}
