// The scene table's part for hidden chapters and new-mode levels.
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public static partial class Scenes
{
    // Level 101 (memory): three windows on its answer picture; the level's answer is the second.
    public static readonly Vector2[] MemoryWindows = { new Vector2(-300f, 120f), new Vector2(0f, 120f), new Vector2(300f, 120f) };

    // Level 102 (find): the two places to find on its picture.
    public static readonly Vector2[] FindSpots = { new Vector2(-250f, -160f), new Vector2(220f, 140f) };

    private static void RegisterModes()
    {
        // The NewModeGame scene holds one game-mode prefab per LevelGameType.
        SceneManager.RegisterScene("NewModeGame", new[] { typeof(NewModeGameController) }, roots =>
        {
            ((NewModeGameController)roots[0]).gameModePrefabs = new[]
            {
                ModePair(LevelGameType.Memory, typeof(GameMemoryMode)),
                ModePair(LevelGameType.Find, typeof(GameFindMode)),
                ModePair(LevelGameType.Selection, typeof(GameSelectionMode))
            };
        });

        // A new-mode level's layout carries the area its mode needs (newmode_levels: 101 memory,
        // 102 find, 103 selection with its three options).
        Resources.RegisterPrefab("NewModeLevels/Level_101", new[] { typeof(NewModePictureArea) }, go =>
        {
            NewModePictureArea memory = go.GetComponent<NewModePictureArea>();
            memory.answerTransform.sizeDelta = new Vector2(1000f, 740f);
            memory.choices = Regions(memory.answerTransform, MemoryWindows);
        });
        Resources.RegisterPrefab("NewModeLevels/Level_102", new[] { typeof(PictureFindArea) }, go =>
        {
            PictureFindArea find = go.GetComponent<PictureFindArea>();
            find.rawImage.rectTransform.sizeDelta = new Vector2(1000f, 740f);
            find.choices = Regions(find.rawImage.transform, FindSpots);
        });
        Resources.RegisterPrefab("NewModeLevels/Level_103", new[] { typeof(SelectionModeGameArea) }, go =>
        {
            go.GetComponent<SelectionModeGameArea>().options = SceneContent.Blanks<SelectionModeOption>(go.transform, "option", 3);
        });

        // Level 101's answer holds a picture for each of its two answer captions.
        Resources.RegisterPrefab("NewModeAnswers/Answer_101", new[] { typeof(AnswerController) }, go =>
        {
            go.GetComponent<AnswerController>().answers = SceneContent.Blanks<Transform>(go.transform, "answer", 2).Select(t => t.gameObject).ToArray();
        });

        // The chapter-clear fireworks: a trail, an explosion point and a firework each.
        Resources.RegisterPrefab("Dialogs/ChapterClearDialog", new[] { typeof(ChapterClearDialog) }, go =>
        {
            ChapterClearDialog dialog = go.GetComponent<ChapterClearDialog>();
            Set(dialog, "trails", SceneContent.Blanks<Transform>(go.transform, "trail", 3).Select(t => t.gameObject).ToArray());
            Set(dialog, "fireworks", SceneContent.Blanks<Transform>(go.transform, "firework", 3).Select(t => t.gameObject).ToArray());
            Set(dialog, "explosionPos", SceneContent.Blanks<Transform>(go.transform, "explosion", 3));
        });
    }

    /// <summary>Answer regions of a new-mode picture, 160 wide and high, at places from its centre.</summary>
    public static RectTransform[] Regions(Transform picture, Vector2[] places)
    {
        RectTransform[] regions = SceneContent.Blanks<RectTransform>(picture, "region", places.Length);
        for (int i = 0; i < places.Length; i++)
        {
            regions[i].anchoredPosition = places[i];
            regions[i].sizeDelta = new Vector2(160f, 160f);
        }
        return regions;
    }

    private static GameModePair ModePair(LevelGameType type, System.Type mode)
    {
        return new GameModePair { GameType = type, GamePrefab = (GameBaseMode)Prefab(mode).GetComponent(mode) };
    }
}
