/*
 * Runs a selection level whose prefab is a SelectionModeGameArea. An optional intro first walks
 * through each listed option; after it, the area is unblocked for play and the description shows
 * the question.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class GameSelectionMode : GameBaseMode
{

    public GameObject wrongPrefab;
    public GameObject correctPrefab;
    public Text description;

    SelectionModeGameArea selectionModeGameArea;

    bool isIntroFinish = false;

    public override void StartNewGameSession(NewModeGameSession session)
    {
        base.StartNewGameSession(session);
        selectionModeGameArea = Instantiate(session.RawLevel.PicturePrefab, this.transform) as SelectionModeGameArea;
        selectionModeGameArea.SetAnswer(session.RawLevel.LevelInfo.Answer);
        selectionModeGameArea.SetPrefabs(correctPrefab, wrongPrefab);
        description.text = session.RawLevel.LevelInfo.Question;
    }

    public override void StartGame()
    {
    }

    /// <summary>
    /// GameSession must be assigned before Start runs. With options, the intro begins after 2
    /// seconds; without them, the area is unblocked after 0.2.
    /// </summary>
    private void Start()
    {
        if (GameSession.RawLevel.LevelInfo.Options != null && GameSession.RawLevel.LevelInfo.Options.Length > 0)
        {
            Timer.Schedule(2f, () =>
            {
                IntroOptions(0);
            }, this);
        }
        else
        {
            Timer.Schedule(0.2f, () =>
            {
                selectionModeGameArea.SetBlock(false);
            }, this);
        }
    }

    /// <summary>
    /// Recursive walk: each option's text is shown and its area intro runs, and 3 seconds after
    /// that intro finishes the next index follows. Past the last index, all options are closed,
    /// then the area is unblocked and the question restored.
    /// </summary>
    void IntroOptions(int index)
    {
        if (index >= GameSession.RawLevel.LevelInfo.Options.Length)
        {
            isIntroFinish = true;
            selectionModeGameArea.CloseAll(()=>{
                selectionModeGameArea.SetBlock(false);
                SetDescription(GameSession.RawLevel.LevelInfo.Question);
            });
            return;
        }
        var option = GameSession.RawLevel.LevelInfo.Options[index];
        SetDescription(option);
        selectionModeGameArea.IntroOption(index, () =>
        {
            float time = 3f;
            Timer.Schedule(time, () =>
            {
                IntroOptions(index + 1);
            }, this);
        });
    }

    void SetDescription(string option)
    {
        // Fades out over 0.5, swaps the text while it is invisible, then fades in over 1, so each
        // change takes 1.5.
        DOTween.Sequence().Append(description.DOFade(0, 0.5f)).AppendCallback(() =>
        {
            description.text = option;
        }).Append(description.DOFade(1, 1));
    }
}
