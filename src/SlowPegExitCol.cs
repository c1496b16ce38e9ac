/*
 * Runs on a trigger collider under a slow peg. When a ball leaves the trigger, it removes the
 * parent's instance ID from the ball's hit record, so that SlowPeg can stop the ball again.
 */
using UnityEngine;

public class SlowPegExitCol : MonoBehaviour
{
    #region COLLISION
    private void OnTriggerExit2D(Collider2D coll)
    {
        // Check for ball collision
        var ball = coll.gameObject.GetComponent<Ball>();
        // The parent's ID is used because it must equal the ID SlowPeg recorded with its own
        // gameObject.
        int id = gameObject.transform.parent.gameObject.GetInstanceID();
        if (coll.gameObject.tag == "BALL" && ball.HasBallCollidedBefore(id))
        {
            ball.RemoveHitPeg(id);
        }
    }
    #endregion
}
