/*
 * Picks a random point whose x lies between two points, inset by a margin from each side. The
 * point must lie strictly above the line through the inset endpoints and be at most yLimit above
 * the lower endpoint. Returns false with a zero point when the two points are closer than twice
 * the margin in x.
 */
using UnityEngine;

public class WayPointCreator : MonoBehaviour
{

    public bool GetWayPoint(Vector2 point1, Vector2 point2, float margin, float yLimit, out Vector2 point)
    {
        float minX = ((point1.x < point2.x) ? point1.x : point2.x);
        float maxX = ((point1.x > point2.x) ? point1.x : point2.x);
        float minY = ((point1.y < point2.y) ? point1.y : point2.y);

        if (maxX - minX < 2 * margin)
        {
            point = Vector2.zero;
            return false;
        }

        // Moves each endpoint inward by the margin. For example, x values 0 and 10 with margin 2
        // become 2 and 8, and the line passes through these inset points.
        if (point1.x == minX)
        {
            point1.x += margin;
            point2.x -= margin;
        }
        else
        {
            point2.x += margin;
            point1.x -= margin;
        }
        minX += margin;
        maxX -= margin;

        var a = (point2.y - point1.y) / (point2.x - point1.x);
        var b = point1.y - (a * point1.x);
        do
        {
            point.x = Random.Range(minX, maxX);
            point.y = Random.Range(minY, minY + yLimit);
        } while (point.y <= (a * point.x) + b);

            return true;
    }
}
