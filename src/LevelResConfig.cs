/*
 * Describes a level's resources: its id, picture paths, loaded textures and point pairs. Parse
 * builds it from server JSON. GenerateAnswers turns one side of every pair into PictureAnswer
 * objects.
 */
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

public class LevelResConfig
{
    public string LevelId { get; set; }

    public List<LevelItemPos> ItemsPos { get; set; } = new List<LevelItemPos>();

    public Texture[] Textures { get; set; } = new Texture[2];

    public List<string> Pictures { get; set; } = new List<string>();

    /// <summary>
    /// side picks the picture: 0 takes the first point of each pair and 1 the second.
    /// </summary>
    public PictureAnswer[] GenerateAnswers(int side)
    {
        PictureAnswer[] answers = new PictureAnswer[ItemsPos.Count];
        for (int i = 0; i < ItemsPos.Count; i++)
        {
            answers[i] = new PictureAnswer(ItemsPos[i].Pos[side]);
        }
        return answers;
    }

    public static LevelResConfig Parse(JSONNode data)
    {
        // Data with fewer than two pictures gives null rather than a partial config.
        if (data == null || data["pictures"].Count < 2)
        {
            return null;
        }

        LevelResConfig config = new LevelResConfig();
        config.LevelId = data["levelId"];

        JSONNode pictures = data["pictures"];
        for (int i = 0; i < pictures.Count; i++)
        {
            config.Pictures.Add(pictures[i]);
        }

        // Each ext entry gives one pair, so {x1:10,y1:20,x2:30,y2:40} becomes the points (10,20)
        // and (30,40).
        JSONNode items = data["ext"];
        for (int i = 0; i < items.Count; i++)
        {
            JSONNode item = items[i];
            config.ItemsPos.Add(new LevelItemPos()
            {
                Pos = new Vector2[]
                {
                    new Vector2(item["x1"].AsFloat, item["y1"].AsFloat),
                    new Vector2(item["x2"].AsFloat, item["y2"].AsFloat)
                }
            });
        }
        return config;
    }
}
