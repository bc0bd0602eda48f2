/*
 * Hint result that pairs the shown position with the 1-based order of the hinted answer.
 */
using UnityEngine;

public class NewModeAnswerPosition
{
    public NewModeAnswerPosition(Vector3 pos, int order)
    {
        Position = pos;
        Order = order;
    }

    public Vector3 Position{
        get;set;
    }

    public int Order{
        get;set;
    }
}
