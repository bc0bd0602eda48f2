/*
 * Holds the data a pause dialog is opened with: level id, game mode, hidden-chapter flag and
 * whether quitting costs a heart.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;


public class PauseDialogContext : DialogContext {
    public string LevelId { get; set; }
    public bool ConsumesHeartIfQuit { get; set; }
    public GameMode GameMode { get; set; }
    public bool IsHideChapter {get;set;}
}
