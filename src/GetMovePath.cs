/*
 * Builds a randomised curved path of 100 points from a start to an end position, as a quadratic
 * Bezier through one random control point near the midpoint. The two-argument overload picks a
 * small left or right bulge from the horizontal direction of travel; the three-argument overload
 * takes the bulge shape explicitly. Both drop the z coordinates of their inputs.
 */
using System.Collections.Generic;
using UnityEngine;

public class GetMovePath
{
    public GetMovePath()
    {
    }

    public static List<Vector3> GetDiamondMovePath(Vector3 startPos, Vector3 endPos)
    {
        ParticleMoveType type = ParticleMoveType.LeftUpSmall;
        // Travel to the right (start x less than end x) bulges right; otherwise, including equal
        // x, the path bulges left.
        if (startPos.x < endPos.x)
        {
            type = ParticleMoveType.RightUpSmall;
        }

        return GetDiamondMovePath(startPos, endPos, type);
    }

    public static List<Vector3> GetDiamondMovePath(Vector3 startPos, Vector3 endPos, ParticleMoveType type = ParticleMoveType.LeftUp)
    {
        Vector3 start = new Vector3(startPos.x, startPos.y);
        Vector3 end = new Vector3(endPos.x, endPos.y);
        // Half the straight-line distance scales how far the control point may sit from the
        // midpoint.
        float distance = Vector3.Distance(start, end) / 2;
        float midXPos = (start.x + end.x) / 2;
        float midYPos = (start.y + end.y) / 2;

        float midSubXPos = 0;
        float midSubYPos = 0;
        switch (type)
        {
            case ParticleMoveType.LeftUp:
                midSubXPos = midXPos + Random.Range(-distance, -distance / 4);
                midSubYPos = midYPos + Random.Range(distance, distance / 4);
                break;
            case ParticleMoveType.LeftUpSmall:
                midSubXPos = midXPos + Random.Range(-distance / 4, -distance / 8);
                midSubYPos = midYPos + Random.Range(distance / 4, distance / 8);
                break;
            case ParticleMoveType.RightUpSmall:
                midSubXPos = midXPos + Random.Range(distance / 4, distance / 8);
                midSubYPos = midYPos + Random.Range(distance / 4, distance / 8);
                break;
            case ParticleMoveType.Circle:
                midSubXPos = midXPos + Random.Range(-distance / 2, distance / 2);
                midSubYPos = midYPos + Random.Range(-distance / 2, distance / 2);
                break;
            default:
                midSubXPos = midXPos + Random.Range(-distance, -distance / 4);
                midSubYPos = midYPos + Random.Range(distance, distance / 4);
                break;
        }

        Vector2 subPos = new Vector2(midSubXPos, midSubYPos);
        List<Vector3> path = new List<Vector3>();
        // Points use t = i / speed, and Vector3.Lerp clamps t to 0..1. With speed 40, points 0 to
        // 39 trace the curve and the remaining 60 all equal end.
        float speed = Random.Range(25f, 50f);
        for (int i = 0; i < 100; i++)
        {
            // Lerping between these two lerps is the quadratic Bezier formula, with subPos as the
            // control point.
            Vector3 line1 = Vector3.Lerp(start, subPos, i / speed);
            Vector3 line2 = Vector3.Lerp(subPos, end, i / speed);
            Vector3 crossPos = Vector3.Lerp(line1, line2, i / speed);
            path.Add(crossPos);
        }

        for (int i = 1; i < path.Count; i++)
        {
            path[i - 1] = Vector3.Lerp(path[i - 1], path[i], 1);
        }

        return path;
    }
}
