// The scene table's part for hidden chapters and new-mode levels.
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public static partial class Scenes
{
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
        Resources.RegisterPrefab("NewModeLevels/Level_101", typeof(NewModePictureArea));
        Resources.RegisterPrefab("NewModeLevels/Level_102", typeof(PictureFindArea));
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

    private static GameModePair ModePair(LevelGameType type, System.Type mode)
    {
        return new GameModePair { GameType = type, GamePrefab = (GameBaseMode)Prefab(mode).GetComponent(mode) };
    }
}
