/*
 * Each time it is enabled, flies its object once across the camera view along a parabola, then
 * turns off its trail and deactivates itself. Move picks three points and fits y = a·x² + b·x + c
 * through them with SolveEq. It then steps x from one end to the other every 0.03 s.
 */
using System.Collections;
using UnityEngine;

public class QuadraticMove : MonoBehaviour {
    [SerializeField]
    private Camera _camera;
    [SerializeField]
    private Range _outsideRange;
    [SerializeField]
    private Range _duration;
    [SerializeField]
    private Range _distance;
    [SerializeField]
    private TrailRenderer _rend;

    private float _width, _height;
    /// <summary>
    /// After SolveEq runs, P holds the parabola's coefficients a, b and c, in that order.
    /// </summary>
    private float[] P = new float[3];
    private Vector2[] points = new Vector2[3];
    private bool fromRight;
    private float _step;


    private void OnEnable() {
        _rend.enabled = true;
        StartCoroutine(Move());
    }

    private IEnumerator Move() {
        _height = _camera.orthographicSize;
        _width = _camera.aspect * _height;
        Vector2 cameraPosition = _camera.transform.position;
        // Point 1 lies left of the view: up to _outsideRange.Value beyond its edge, and vertically
        // anywhere in the view widened by the same margin. Point 0 sits _distance.Value from point
        // 1 toward the up-and-right quadrant. Point 2 mirrors point 1 across x = 0.
        points[1] = new Vector2(Random.Range(cameraPosition.x - _width - _outsideRange.Value, cameraPosition.x - _width),
        Random.Range(cameraPosition.y - _height - _outsideRange.Value, cameraPosition.y + _height + _outsideRange.Value));
        Vector2 distance = _distance.Value * new Vector2(Random.Range(0, 1f), Random.Range(0, 1f)).normalized;

        points[0] = distance + points[1];
        points[2] = new Vector2(-points[1].x, points[1].y);

        float[][] M = new float[3][];
        for (int i = 0; i < 3; ++i) {
            M[i] = new float[3];
            for (int j = 0; j < 3; ++j) {
                // Row i is [x², x, 1] for point i, matching P[i] = y, so solving the system gives
                // the coefficients.
                M[i][j] = Mathf.Pow(points[i].x, 2 - j);
            }

            P[i] = points[i].y;
        }


        SolveEq(M, P, 3);

        // The path starts from whichever end point is nearer to point 0.
        fromRight = Vector3.Distance(points[0], points[1]) < Vector3.Distance(points[0], points[2]);
        Vector2 startPosition;
        if (fromRight) {
            startPosition = points[1];
        }
        else {
            startPosition = points[2];
        }

        float duration = _duration.Value;

        _rend.time = (duration / 2) / (Vector2.Distance(points[1], points[0]) + Vector2.Distance(points[2], points[0]));
        int stepsCount = (int)(duration / 0.03f);
        _step = ((fromRight) ? points[2].x - points[1].x : points[1].x - points[2].x) / stepsCount;

        // The loop stops one step short of the far end, after about duration / 0.03 positions.
        for (int i = 0; i < stepsCount; ++i) {
            float x = i * _step + startPosition.x;
            float y = P[0] * x * x + P[1] * x + P[2];
            transform.position = new Vector2(x, y);
            yield return new WaitForSeconds(0.03f);
        }
        _rend.enabled = false;
        gameObject.SetActive(false);
    }

    /// <summary>
    /// In-place Gauss-Jordan elimination without row swaps. Each row is scaled so its pivot is 1,
    /// and the entries below it are cleared. Columns are then cleared upward, leaving M as the
    /// identity and P as the solution.
    /// </summary>
    private void SolveEq(float[][] M, float[] P, int numRows) {
        print("In SolveEq M: " + M.Length + ", P: " + P.Length + ", and rows: " + numRows);
        for (int i = 0; i <= numRows - 1; i++) {

            //gauss eliminate(and unit) column i, below diagonal
            float lead = 1.0f / M[i][i];
            for (int c = 0; c < numRows; ++c) {
                M[i][c] *= lead;
            }

            P[i] = P[i] * lead;

            for (int j = i + 1; j < numRows; j++) {
                float Mji = M[j][i];
                for (int k = 0; k < numRows; k++) {
                    M[j][k] = M[j][k] - Mji * M[i][k]; //rj-mji*ri
                }
                P[j] = P[j] - Mji * P[i];
            }
        }

        //traverse up, gauss eliminate cols right of diagonal

        for (int i = numRows - 1; i > 0; i--) {
            for (int j = i - 1; j >= 0; j--) {
                float Mji = M[j][i];
                for (int k = 0; k < numRows; k++) {
                    M[j][k] = M[j][k] - Mji * M[i][k];
                }
                P[j] = P[j] - Mji * P[i];
            }
        }
        print("end of SolveEq");
    }
}
