/*
 * Describes one clue parsed from JSON and loads a clue's sprite for the level being played.
 */
using SimpleJSON;
using UnityEngine;

public class ChristmasClue
{
    public int Id { get; set; }
    public string Key { get; set; }
    public string Text { get; set; }
    public int Count { get; set; }
    public string ResId { get; set; }
    /// <summary>
    /// 是否被找到
    /// </summary>
    public bool IsFound { get; set; }

    public static ChristmasClue ParseClue(JSONNode node)
    {
        // Values convert implicitly from the SimpleJSON nodes; ResId and IsFound are not set here.
        return new ChristmasClue()
        {
            Id = node["id"],
            Key = node["key"],
            Text = node["text"],
            Count = node["count"],
        };
    }

    public static Sprite GetClueSprite(int clueId)
    {
        // Uses the current level's Id, as its prefab does. For example, level 3 and clue 12 give
        // level_003_clue_012.
        string resId = string.Format("Christmas/Clues/level_{0:000}_clue_{1:000}", ChristmasLevelManager.Instance.GetCurrentLevelInfo().Id, clueId);
        return Resources.Load<Sprite>(resId);
    }
}
