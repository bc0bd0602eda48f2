/*
 * Parses one new-mode level from its JSON node into read-only properties: id, game type, clues,
 * tip, question, answer, answer texts, options and story duration. Only Order and Author can
 * change after parsing.
 */
using LitJson;
using SimpleJSON;

public class NewModeLevelInfo
{
    public int Id { get; private set; }

    /// <summary>
    /// NewModeChapterInfo sets this to the level's 1-based position in its chapter.
    /// </summary>
    public int Order { get; set; }

    public Clue[] Clues { get; private set; }

    public string Tip { get; private set; }

    public string Question { get; private set; }

    public int Answer { get; private set; }

    public string[] AnswerText { get; private set; }

    public string[] Options { get; private set; }

    public LevelGameType GameType { get; private set; }


    public int StoryDuration { get; private set; }


    //附加信息
    public AuthorInfo Author { get; set; }
    /// <summary>
    /// Parse leaves Author unset.
    /// </summary>
    public static NewModeLevelInfo Parse(JSONNode node)
    {
        var id = node["id"].AsInt;

        // The numeric "type" becomes LevelGameType by a direct cast, and NewModeGameController
        // picks its mode prefab by this value.
        var gameType = (LevelGameType) node["type"].AsInt;

        // A missing or non-numeric storyDuration defaults to 10.
        var storyDuration = node["storyDuration"].IsNumber ? node["storyDuration"].AsInt : 10;
        var clueArray = node["clues"].AsArray;
        Clue[] clues = new Clue[clueArray.Count];
        for (int i = 0; i < clueArray.Count; i++)
        {
            var value = clueArray[i];
            // Each clue element goes to Clue.ParseClue, and the results keep the array's order.
            clues[i] = Clue.ParseClue(value);
        }

        var optionsArray = node["options"].AsArray;
        var options = new string[optionsArray.Count];
        for (int i = 0; i < optionsArray.Count; i++)
        {
            options[i] = (string) optionsArray[i];
        }

        var answerTextArray = node["answerText"].AsArray;
        var answerText = new string[answerTextArray.Count];
        for (int i = 0; i < answerTextArray.Count; i++)
        {
            answerText[i] = (string)answerTextArray[i];
        }
        
        return new NewModeLevelInfo
        {
            Id = id,

            Clues = clues,

            Tip = (string) node["tip"],

            Question = (string) node["question"],

            Answer = node["answer"].AsInt,

            AnswerText = answerText,

            Options = options,

            GameType = gameType,
            
            StoryDuration = storyDuration

        };
    }
}
