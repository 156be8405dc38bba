/*
 * Places the player horizontally at a fraction of the screen width. Each frame it snaps the player
 * down onto whatever 2D collider lies below, until AniPlay starts a timed move toward the object
 * tagged Baoshi. During that move the ground snap is skipped, and the position is interpolated
 * from the start point to that object over time seconds.
 */
using UnityEngine;

public enum PlayerState
{
    child,
    man,
    oldman,
}

public class PlayerController : MonoBehaviour
{
    private float playHeight;

    public float offsetX = 0.2f;

    private Vector2 m_ScreenSize;

    private const float dis = -2.3333f;

    private Vector3 pointStart;
    private Vector3 pointEnd;

    private float distance;

    private float moveSpeed;

    private float startTime;

    private float fraction;

    private bool action;

    public float time = 2f;

    void Start()
    {
        var cameraHeight = Camera.main.orthographicSize * 2;
        m_ScreenSize = new Vector2(Camera.main.aspect * cameraHeight, cameraHeight);

        // With offsetX 0.2, the character stands at 20% of screen width from the left, since the
        // camera is centred on 0.
        transform.position = new Vector3(m_ScreenSize.x * (-0.5f + offsetX), 0, 0);
    }

    public Vector3 GetPosition() {
        return this.transform.position;
    }

    void Update()
    {
        // Casts down from the player for one screen height; the hit point's y becomes the player's
        // y.
        var raycast = Physics2D.Raycast(new Vector2(transform.position.x, transform.position.y),Vector2.down, m_ScreenSize.y);
        if (raycast.collider != null)
        {
            if (!action)
            {
                transform.position = new Vector3(transform.position.x, raycast.point.y, 0);
            }
        }
        if (action)
        {
            // fraction works out to elapsed / time, and Lerp clamps it, so the player stays at the
            // target once time has passed.
            fraction = (Time.time - startTime) * moveSpeed / distance;
            transform.position = Vector3.Lerp(pointStart, pointEnd, fraction);
        }
    }

    public void AniPlay() 
    {
        GameObject go = GameObject.FindGameObjectWithTag("Baoshi");
        // With no Baoshi-tagged object, action stays false and the player keeps following the
        // ground.
        if (go == null) return;
        pointStart = new Vector3(transform.position.x, transform.position.y, 0);
        // The target position is read once, so later movement of that object is not followed.
        pointEnd = go.transform.position;
        distance = Vector3.Distance(pointStart, pointEnd);
        moveSpeed = distance / time;
        startTime = Time.time;
        action = true;
    }
}
