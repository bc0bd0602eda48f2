/*
 * Carries a level info and an answer prefab as read-only values for a dialog, passing null to the
 * DialogContext base.
 */
using UnityEngine;

public class NewModeAnswerDialogContext : DialogContext {
    public NewModeAnswerDialogContext(NewModeLevelInfo levelInfo, GameObject answerPrefab) : base(null) {
        LevelInfo = levelInfo;
        AnswerPrefab = answerPrefab;
    }

    public NewModeLevelInfo LevelInfo { get; private set; }
    public GameObject AnswerPrefab { get; private set; }
}
