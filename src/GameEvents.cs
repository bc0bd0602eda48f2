/*
 * Holds the game's shared static UnityEvents, grouped by topic, so components can publish and
 * subscribe without references to each other. Each field is created once, when the class is first
 * used, and lasts for the whole run. A subscriber added in Awake should therefore be removed in
 * OnDestroy, as ChallengeTimer and ChristmasBottomBar do, or it stays registered after its object
 * is gone.
 */
using UnityEngine.Events;

public static class GameEvents
{
    public static UnityVector2Event AnswerBuildEvent = new UnityVector2Event();
    public static UnityIntEvent AnswerRemoveEvent = new UnityIntEvent();

    public static UnityEvent ChallengeFailEvent = new UnityEvent();
    public static UnityEvent ChallengeReviveEvent = new UnityEvent();
    /// <summary>
    /// ChallengeTimer sends the seconds left here every frame while it runs.
    /// </summary>
    public static UnityFloatEvent ChallengeTimeLeftEvent = new UnityFloatEvent();
    /// <summary>
    /// Sets ChallengeTimer's limit; only the first value starts the countdown.
    /// </summary>
    public static UnityFloatEvent ChallengeTimeLimitEvent = new UnityFloatEvent();
    /// <summary>
    /// ChallengeTimer raises this once, on the frame the time reaches zero.
    /// </summary>
    public static UnityEvent ChallengeTimeOutEvent = new UnityEvent();

    public static UnityIntEvent ClickMatchedEvent = new UnityIntEvent();
    public static UnityAnswerPositionEvent ClickMatchedPositionEvent = new UnityAnswerPositionEvent();
    public static UnityEvent ClickWrongEvent = new UnityEvent();

    public static UnityIntEvent CoinChangeEvent = new UnityIntEvent();
    public static UnityIntEvent EnergyChangeEvent = new UnityIntEvent();
    public static UnityIntEvent EnergyCountDownChangeEvent = new UnityIntEvent();

    /// <summary>
    /// Carries a clue id; ChristmasBottomBar lowers that clue's count by one.
    /// </summary>
    public static UnityIntEvent FindClueEvent = new UnityIntEvent();

    public static UnityFloatEvent GameAddTimeEvent = new UnityFloatEvent();
    public static UnityIntEvent GameCountDownEvent = new UnityIntEvent();
    public static UnityEvent GameFailEvent = new UnityEvent();
    public static UnityEvent GamePauseEvent = new UnityEvent();
    public static UnityEvent GameResumeEvent = new UnityEvent();
    public static UnityEvent GameStartEvent = new UnityEvent();
    public static UnityEvent GameTimeoutEvent = new UnityEvent();
    /// <summary>
    /// ChristmasBottomBar raises this when every clue has been found.
    /// </summary>
    public static UnityEvent GameWinEvent = new UnityEvent();

    public static UnityEvent HomeAnimEndEvent = new UnityEvent();

    public static UnityVector2Event ImageAnchorEvent = new UnityVector2Event();
    public static UnityStringEvent ImageCompressedEvent = new UnityStringEvent();
    public static UnityVector2Event ImagePivotEvent = new UnityVector2Event();
    public static UnityFloatEvent ImageScaleEvent = new UnityFloatEvent();

    public static UnityEvent LevelStartCountdownEvent = new UnityEvent();
    public static UnityEvent OpeningOutEvent = new UnityEvent();
    public static UnityStringEvent PicSelectionEvent = new UnityStringEvent();
    public static UnityEvent PlayHintVideoOnEndEvent = new UnityEvent();
    public static UnityBoolEvent ReliveTimerDialogResume = new UnityBoolEvent();

    public static UnitySelectionModeOptionEvent SelectionModeCorrect = new UnitySelectionModeOptionEvent();
    public static UnitySelectionModeOptionEvent SelectionModeWrong = new UnitySelectionModeOptionEvent();

    public static UnityEvent Story2ChoiceEnd = new UnityEvent();
}
