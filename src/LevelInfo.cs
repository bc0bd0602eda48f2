/*
 * Builds a level description from a JSON node's id and clues array, keeping the clues in array
 * order. Parse leaves Order and Author unset, to be assigned afterwards.
 */
using SimpleJSON;
using UnityEngine;

public class LevelInfo
{
    public int Id
    {
        get;
        private set;
    }

    public int Order { get; set; }

    public Clue[] Clues
    {
        get;
        private set;
    }

    public AuthorInfo Author { get; set; }

    public static LevelInfo Parse(JSONNode node)
    {
        int levelId = node["id"].AsInt;
        JSONArray clueList = node["clues"].AsArray;
        Clue[] clues = new Clue[clueList.Count];
        for (int i = 0; i < clueList.Count; i++)
        {
            JSONNode item = clueList[i];
            clues[i] = Clue.ParseClue(item);
        }
        return new LevelInfo() { Id = levelId, Clues = clues, };
    }
}
