/*
 * Collects two picture paths and pairs of matching points, one point on each picture, for a level
 * being made. The same data is handed out either as a LevelResConfig or as a JSON array of x1, y1,
 * x2, y2 objects for upload.
 */
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

public class LevelGen
{
    private string picture1, picture2;
    private List<LevelItemPos> itemsPos = new List<LevelItemPos>();

    public void SetPictures(string path1, string path2)
    {
        picture1 = path1;
        picture2 = path2;
    }

    public void AddItem(Vector2 up, Vector2 down)
    {
        // Index 0 is the point on the first picture and index 1 the point on the second;
        // GenerateAnswers selects by this index.
        itemsPos.Add(new LevelItemPos() { Pos = new Vector2[] { up, down } });
    }

    public LevelResConfig GetLevelResConfig()
    {
        return new LevelResConfig()
        {
            Pictures = new List<string> { picture1, picture2 },
            ItemsPos = itemsPos
        };
    }

    public JSONArray GetUploadConfig()
    {
        JSONArray config = new JSONArray();
        foreach (LevelItemPos item in itemsPos)
        {
            JSONObject pos = new JSONObject();
            pos["x1"] = item.Pos[0].x;
            pos["y1"] = item.Pos[0].y;
            pos["x2"] = item.Pos[1].x;
            pos["y2"] = item.Pos[1].y;
            config.Add(pos);
        }
        return config;
    }
}
