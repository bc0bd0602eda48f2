/*
 * Parses one level entry from JSON into its id and its clue list.
 */
using SimpleJSON;

public class ChristmasLevelInfo {
    public int Id { get; set; }
    public int Order { get; set; }
    public ChristmasClue[] Clues { get; set; }
    public int CluesCount { get; set; }
    
    public static ChristmasLevelInfo Parse(JSONNode node)
    {
        int id = node["id"].AsInt;
        JSONArray cluesArray = node["clues"].AsArray;
        // CluesCount always equals the array length. Order stays 0 here until
        // ChristmasChapterInfo.ParseChapterInfo assigns it.
        ChristmasClue[] clues = new ChristmasClue[cluesArray.Count];
        for (int i = 0; i < cluesArray.Count; i++)
        {
            JSONNode clueNode = cluesArray[i];
            clues[i] = ChristmasClue.ParseClue(clueNode);
        }

        return new ChristmasLevelInfo { Id = id, CluesCount = cluesArray.Count, Clues = clues };
    }
}
