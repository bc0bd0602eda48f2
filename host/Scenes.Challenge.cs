// The scene table's part for the find-the-odd-item challenge and the Christmas event.
using System.Linq;
using BitBenderGames;
using SimpleJSON;
using UnityEngine;
using UnityEngine.SceneManagement;

public static partial class Scenes
{
    // Where a Christmas level's clues sit on the screen, in the order of its level data.
    public static readonly Vector2[] CluePositions =
    {
        new Vector2(200f, 1400f),
        new Vector2(880f, 1400f),
        new Vector2(540f, 960f),
        new Vector2(200f, 520f),
        new Vector2(880f, 520f)
    };

    private static void RegisterChallenge()
    {
        // The challenge grid: its content area fills the screen's width below the top bar.
        Resources.RegisterPrefab("Challenge/Challenge", new[] { typeof(ChallengeInitItems) }, go =>
        {
            var content = SceneContent.Blank<RectTransform>(go.transform, "content");
            content.sizeDelta = new Vector2(1080, 1500);
            Set(go.GetComponent<ChallengeInitItems>(), "content", content);
        });

        // The challenge's hint tip is a prefab of its own, which HintTipAnim shows for a while.
        SceneManager.RegisterScene("Challenge", new[] { typeof(ChallengeController) }, roots =>
        {
            var challenge = (ChallengeController)roots[0];
            Object.DestroyImmediate(challenge.hintTipPrefab);
            challenge.hintTipPrefab = Prefab(typeof(HintTipAnim));
        });

        // The Christmas scene: its camera is the main camera and keeps to the level's bounds; the
        // bottom bar copies a hidden clue slot for each clue.
        SceneManager.RegisterScene("ChristmasGame", new[] { typeof(ChristmasController), typeof(MouseDispatcher) }, roots =>
        {
            var controller = (ChristmasController)roots[0];
            controller.camera.gameObject.tag = "MainCamera";
            controller.camera.gameObject.AddComponent<SetBoundaryFromCollider>();
            controller.bottomBar.transform.Find("clueItemPrefab").gameObject.SetActive(false);
        });

        // A Christmas level prefab holds its clues: each clue id of the level data as many times as
        // it counts, blank, found with one tap, at fixed places.
        Resources.RegisterPrefab("Christmas/Levels/", new[] { typeof(ChristmasGameArea) }, go =>
        {
            JSONNode level = JSON.Parse(Resources.Load<TextAsset>("Christmas/levels_christmas").text)["levels"].Children
                .First(l => go.name == string.Format("Level_{0:000}", l["id"].AsInt));
            int n = 0;
            foreach (ChristmasClue clue in ChristmasLevelInfo.Parse(level).Clues)
            {
                for (int i = 0; i < clue.Count; i++)
                {
                    GameObject item = SceneContent.Blank<Transform>(go.transform, clue.Key + i).gameObject;
                    item.transform.position = CluePositions[n++];
                    item.AddComponent<BoxCollider2D>().size = new Vector2(120f, 120f);
                    item.AddComponent<SpriteRenderer>();
                    BaseClue target = item.AddComponent<BaseClue>();
                    target.clueId = clue.Id;
                    target.isTarget = true;
                    target.correctPrefab = Resources.Load<GameObject>("Prefabs/CorrectChristmas");
                }
            }
        });

        // The clear dialog's fireworks: a trail, an explosion point and a firework each.
        Resources.RegisterPrefab("Dialogs/ChristmasClearDialog", new[] { typeof(ChristmasClearDialog) }, go =>
        {
            ChristmasClearDialog dialog = go.GetComponent<ChristmasClearDialog>();
            Set(dialog, "trails", SceneContent.Blanks<Transform>(go.transform, "trail", 3).Select(t => t.gameObject).ToArray());
            Set(dialog, "fireworks", SceneContent.Blanks<Transform>(go.transform, "firework", 3).Select(t => t.gameObject).ToArray());
            Set(dialog, "explosionPos", SceneContent.Blanks<Transform>(go.transform, "explosion", 3));
        });
    }
}
