/*
 * Draws a ten-dot aim preview. Start builds a shared pool of hidden sprite points. The static
 * setTrajectoryPoints places them along a gravity arc sampled every 0.05 s, and bounces the arc
 * once off a side wall if it reaches the wall early. All state is static, so any caller can move,
 * hide or fade the points once Start has run.
 */
using System.Collections.Generic;
using UnityEngine;

public class PointsManager : MonoBehaviour
{
    private static List<SpriteRenderer> trajectoryPoints = new List<SpriteRenderer>();
    private static int numOfTrajectoryPoints = 10;

    private static float _maxTime;
    [SerializeField]
    private GameObject _trajectoryPointPrefeb;
    [SerializeField]
    private float _wallXPosition;

    private static float _wallX;

    private void Start()
    {
        trajectoryPoints.Clear();
        for (int i = 0; i < numOfTrajectoryPoints; ++i)
        {
            GameObject go = Instantiate(_trajectoryPointPrefeb);
            // Dots shrink along the arc: point 0 keeps full scale, and point 9 is scaled by 1 -
            // 9/10/3 = 0.7.
            go.transform.localScale *= 1 - (float)i / numOfTrajectoryPoints / 3;
            SpriteRenderer sr = go.GetComponent<SpriteRenderer>();
            sr.enabled = false;
            trajectoryPoints.Insert(i, sr);
        }
        // Ten points at 0.05 s each cover 0.5 s, the window in which a wall hit is drawn.
        _maxTime = numOfTrajectoryPoints * 0.05f;
        _wallX = _wallXPosition;
    }

    public static void HidePoints()
    {
        for (int i = 0; i < trajectoryPoints.Count; ++i)
        {
            trajectoryPoints[i].enabled = false;
        }
    }

    public static void setTrajectoryPoints(Vector3 pStartPosition, Vector3 pVelocity)
    {
        // Points move opposite to pVelocity, so the wall used is on that side: a +x input aims at
        // -_wallX.
        float wallX = pVelocity.x > 0 ? -_wallX : _wallX;
        float velocityMagnitude = Mathf.Sqrt(pVelocity.x * pVelocity.x + pVelocity.y * pVelocity.y);
        float velocityAngle = Mathf.Rad2Deg * Mathf.Atan2(pVelocity.y, pVelocity.x);
        // This is the time to reach the wall, equal to (wallX - x0) / -vx. With _wallX 3, x0 -1.5
        // and pVelocity (4, -10) it is 0.375 s, so the bounce falls between the dots at 0.35 s and
        // 0.40 s.
        float xTime = ((wallX - pStartPosition.x) / Mathf.Cos(velocityAngle * Mathf.Deg2Rad) / -velocityMagnitude);
        bool bounced = false;
        float yHit = 0;
        if (xTime < _maxTime && xTime >= 0)
        {
            yHit = -velocityMagnitude * xTime * Mathf.Sin(velocityAngle * Mathf.Deg2Rad) - (Physics2D.gravity.magnitude * xTime * xTime / 2f);
            bounced = true;
        }
        float time = 0.05f;
        for (int i = 0; i < trajectoryPoints.Count; ++i)
        {
            if (bounced && time > xTime)
            {
                // Velocity at the hit point, with 10% of the horizontal speed lost. After the
                // reflection and the sign flip below, the arc continues from the wall with its
                // horizontal direction reversed.
                Vector2 vVel = new Vector2(0.9f * -velocityMagnitude * Mathf.Cos(velocityAngle * Mathf.Deg2Rad),
               -velocityMagnitude * Mathf.Sin(velocityAngle * Mathf.Deg2Rad) - Physics2D.gravity.magnitude * xTime);
                vVel = Vector2.Reflect(vVel, pVelocity.x > 0 ? Vector2.right : Vector2.left);

                Debug.DrawRay(new Vector2(wallX, yHit + pStartPosition.y), vVel);


                pStartPosition = new Vector2(wallX, yHit + pStartPosition.y);
                pVelocity = -vVel;
                velocityMagnitude = Mathf.Sqrt(pVelocity.x * pVelocity.x + pVelocity.y * pVelocity.y);
                velocityAngle = Mathf.Rad2Deg * Mathf.Atan2(pVelocity.y, pVelocity.x);
                // The clock restarts at the wall, so the later dots continue from the hit point.
                time -= xTime;
                bounced = false;
            }

            float xx = -velocityMagnitude * time * Mathf.Cos(velocityAngle * Mathf.Deg2Rad);
            float yy = -velocityMagnitude * time * Mathf.Sin(velocityAngle * Mathf.Deg2Rad) - (Physics2D.gravity.magnitude * time * time / 2f);
            Vector3 point = new Vector3(pStartPosition.x + xx, pStartPosition.y + yy, 0.0f);
            trajectoryPoints[i].transform.position = point;
            trajectoryPoints[i].enabled = true;
            trajectoryPoints[i].transform.eulerAngles = new Vector3(0, 0,
            (Mathf.Atan2(pVelocity.y - Physics2D.gravity.magnitude * time, pVelocity.x) * Mathf.Rad2Deg));

            time += 0.05f;
        }
    }

    public static void SetTransparency(float transparency)
    {
        for (int i = 0; i < numOfTrajectoryPoints; ++i)
        {
            trajectoryPoints[i].color = new Color(trajectoryPoints[i].color.r, trajectoryPoints[i].color.g, trajectoryPoints[i].color.b, transparency);
        }
    }

}
