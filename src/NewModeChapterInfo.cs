/*
 * Builds one chapter from its JSON node and resolves the level ids it lists against level infos
 * that were already parsed.
 */
using System.Collections.Generic;
using LitJson;
using SimpleJSON;
using UnityEngine;

public class NewModeChapterInfo
{
	public int Id { get; set; }

	public string Title { get; set; }

	public string Description { get; set; }

	public int StoryId { get; set; }

	public NewModeLevelInfo[] LevelList { get; set; }

	public static NewModeChapterInfo ParseChapterInfo(Dictionary<int, NewModeLevelInfo> levelInfos, JSONNode jsonNode, int index)
	{
		// Ids are 1-based, so the node at index 0 becomes chapter 1.
		var id = index + 1;
		var title = (string) jsonNode["title"];
		var description = (string) jsonNode["description"];
		int storyId = 0;
		// A missing or non-numeric "story" leaves StoryId at 0.
		if (jsonNode["story"].IsNumber)
        {
			storyId = jsonNode["story"].AsInt;
        }
		var levelIds = jsonNode["levels"].AsArray;
		NewModeLevelInfo[] levelList = null;
		if (levelIds != null)
		{
			levelList = new NewModeLevelInfo[levelIds.Count];
			for (int i = 0; i < levelIds.Count; i++)
			{
				var levelId = levelIds[i].AsInt;
				// An unknown id throws KeyNotFoundException from the dictionary indexer. Order is
				// written on the shared NewModeLevelInfo, so the third listed id gets Order 3.
				levelList[i] = levelInfos[levelId];
				levelList[i].Order = i+ 1;
			}
		}
		return new NewModeChapterInfo()
		{
			Id = id,
			Title = title,
			Description = description,
			StoryId = storyId,
			LevelList = levelList
		};
    }
}
