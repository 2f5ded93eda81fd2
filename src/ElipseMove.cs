/*
 * Moves the object along an ellipse with semi-axes a and b, rotated by angle radians and centred
 * on the position _center had in Start. Each frame alpha grows by speed, so the phase advances
 * speed*0.005 radians per frame. The gizmo draws the two rotated axes through the centre.
 */
using UnityEngine;

public class ElipseMove : MonoBehaviour {

    public float a;
    public float b;
    private float x, y;
    public GameObject _center;
    public float speed;
    public float angle;
    private float alpha;
    private float X, Y;

    public bool _fixWidth = true;

    private void Start() {
        // On screens narrower than 1:2 both axes shrink by 10%; for example, a = 5 becomes 4.5.
        if (_fixWidth && (float)Screen.width / Screen.height < 0.5f) {
            a *= 0.9f;
            b *= 0.9f;
            Debug.Log("here");
        }
        x = _center.transform.position.x;
        y = _center.transform.position.y;
    }
    void Update() {
        alpha += speed;
        X = a * Mathf.Cos(alpha * 0.005f);
        Y = b * Mathf.Sin(alpha * 0.005f);

        // Rotates the unrotated ellipse point by angle before it is offset by the stored centre.
        float X1 = X * Mathf.Cos(angle) - Y * Mathf.Sin(angle);
        float Y1 = Y * Mathf.Cos(angle) + X * Mathf.Sin(angle);

        gameObject.transform.position = new Vector3(X1 + x, Y1 + y,0);
    }

    private void OnDrawGizmos() {

        float x = _center.transform.position.x;
        float y = _center.transform.position.y;


        Vector2 dir = Vector2.zero;
        dir.x = Mathf.Cos(angle);
        dir.y = Mathf.Sin(angle);


        Gizmos.color = Color.green;

        Vector2 cross = new Vector2(-dir.y, dir.x);

        Vector2 from = new Vector2(x + dir.x * a, y + dir.y * a);
        Vector2 to = new Vector2(x - dir.x * a, y - dir.y * a);
        Gizmos.DrawLine(from, to);
        Gizmos.DrawWireSphere(new Vector2(x,y), 0.1f);

        from = new Vector2(x + cross.x * b, y + cross.y * b);
        to = new Vector2(x - cross.x * b, y - cross.y * b);
        Gizmos.DrawLine(from, to);
    }

}
