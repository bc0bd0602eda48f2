/*
 * Base for the game modes. Assigning a different session through GameSession triggers
 * StartNewGameSession, and subclasses override the start, hint and click-blocking hooks.
 */
using UnityEngine;
using DG.Tweening;

public class GameBaseMode : MonoBehaviour
{
    NewModeGameSession gameSession;
    public NewModeGameSession GameSession
    {
        set
        {
            // Assigning the same session again is ignored, so setup runs once per distinct
            // session.
            if (gameSession == value)
            {
                return;
            }

            gameSession = value;
            this.StartNewGameSession(value);
        }
        get
        {
            return gameSession;
        }
    }

    protected bool isClickBlocked;
    protected bool isCountingDown;

    public virtual void StartNewGameSession(NewModeGameSession session)
    {
    }

    public virtual void StartGame()
    {
    }

    /// <summary>
    /// Unblocking resumes the countdown and blocking pauses it.
    /// </summary>
    public virtual void BlockClick(bool isBlocked)
    {
        isCountingDown = !isBlocked;
        isClickBlocked = isBlocked;
    }

    public virtual NewModeAnswerPosition ShowHint()
    {
        return null;
    }

    public virtual void HideHint()
    {
    }
}
