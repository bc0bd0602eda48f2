// The scene table's part for the find-the-odd-item challenge and the Christmas event.
using BitBenderGames;
using UnityEngine;
using UnityEngine.SceneManagement;

public static partial class Scenes
{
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
    }
}
