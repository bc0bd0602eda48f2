// The scene table's part for story levels: the Game and HideGame scenes, their dialogs and prefabs.
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static partial class Scenes
{
    // Where a level prefab's differences sit on its picture, from the picture's centre.
    public static readonly Vector2[] DiffPositions =
    {
        new Vector2(-300f, 200f),
        new Vector2(250f, 180f),
        new Vector2(0f, 0f),
        new Vector2(-220f, -200f),
        new Vector2(300f, -220f)
    };

    private static void RegisterStory()
    {
        // The bottom bar's timer has its normal and its warning look.
        SceneManager.RegisterScene("Game", new[] { typeof(GameController) }, roots =>
        {
            Set(((GameController)roots[0]).bottomBar, "progressImgs", BlankSprites("progress", 2));
        });
        SceneManager.RegisterScene("HideGame", new[] { typeof(HideLevelGameController) }, roots =>
        {
            Set(((GameController)roots[0]).bottomBar, "progressImgs", BlankSprites("progress", 2));
        });

        // A level prefab holds its picture and the differences on it: blank ones at fixed places.
        Resources.RegisterPrefab("Levels/", new[] { typeof(PictureArea) }, go =>
        {
            PictureArea area = go.GetComponent<PictureArea>();
            area.rawImage.rectTransform.sizeDelta = new Vector2(1000f, 740f);
            area.diffItems = SceneContent.Blanks<DiffItem>(area.rawImage.transform, "diff", DiffPositions.Length);
            for (int i = 0; i < DiffPositions.Length; i++)
            {
                area.diffItems[i].GetComponent<RectTransform>().anchoredPosition = DiffPositions[i];
            }
        });

        // The win dialog holds a strip of slots for a chapter's clues.
        Resources.RegisterPrefab("Dialogs/WinDialog", new[] { typeof(WinDialog) }, go =>
        {
            WinDialog dialog = go.GetComponent<WinDialog>();
            dialog.clues = SceneContent.Blanks<Image>(dialog.panel.transform, "clue", 8);
        });

        // Five stars, and their empty and full looks.
        Resources.RegisterPrefab("Dialogs/RateUsDialog", new[] { typeof(RateUsDialog) }, go =>
        {
            RateUsDialog dialog = go.GetComponent<RateUsDialog>();
            dialog.stars = SceneContent.Blanks<Button>(dialog.rectStars, "star", 5);
            dialog.sprites = BlankSprites("star", 2);
        });

        // The case file: a chapter's clue slots, and the looks of an empty slot while the case is
        // open and once it is closed.
        Resources.RegisterPrefab("Dialogs/CaseInfoDialog", new[] { typeof(CaseInfoDialog) }, go =>
        {
            CaseInfoDialog dialog = go.GetComponent<CaseInfoDialog>();
            dialog.cluesImages = SceneContent.Blanks<Image>(dialog.panel.transform, "clue", 6);
            dialog.clueEmptySprites = BlankSprites("clue_empty", 2);
        });

        // Chapter 3's three suspect cards, each with its detail panel, hidden until a card is checked;
        // the clue card and the match effect are prefabs of their own.
        Resources.RegisterPrefab("Dialogs/SuspectSelectionDialog", new[] { typeof(SuspectSelectionDialog) }, go =>
        {
            SuspectSelectionDialog dialog = go.GetComponent<SuspectSelectionDialog>();
            dialog.suspects = SceneContent.Blanks<Suspect>(dialog.panel.transform, "suspect", 3);
            dialog.suspectDetails = new GameObject[3];
            for (int i = 0; i < 3; i++)
            {
                dialog.suspectDetails[i] = SceneContent.Blank<RectTransform>(dialog.panel.transform, "detail" + i).gameObject;
                dialog.suspectDetails[i].SetActive(false);
            }
            dialog.clueItemPrefab = Resources.Load<SuspectClueItem>("Prefabs/SuspectClueItem");
            dialog.matchAnimPrefab = Resources.Load<SuspectMatchAnim>("Prefabs/SuspectMatchAnim");
        });

        // A story scene ends with its choices: the four option cards of ChooseFeedBack, hidden
        // until the storyboards are done.
        Resources.RegisterPrefab("Prefabs/Story2/", new[] { typeof(StorySnippets) }, go =>
        {
            StorySnippets story = go.GetComponent<StorySnippets>();
            Transform chooseParent = SceneContent.Blank<RectTransform>(story.chooseFeedBack.transform, "options");
            Set(story.chooseFeedBack, "chooseParent", chooseParent);
            Set(story.chooseFeedBack, "chooseOptions", SceneContent.Blanks<ChooseOption>(chooseParent, "option", 4));
            story.choices = story.chooseFeedBack.gameObject;
            story.choices.SetActive(false);
        });
    }

    private static Sprite[] BlankSprites(string name, int count)
    {
        var sprites = new Sprite[count];
        for (int i = 0; i < count; i++)
        {
            sprites[i] = Sprite.Create(new Texture2D(2, 2) { name = name + i }, new Rect(0, 0, 2, 2), new Vector2(0.5f, 0.5f));
        }
        return sprites;
    }
}
