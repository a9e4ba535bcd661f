/*
 * A target of a stage: where its centre is, and where the player stands to shoot at it. A
 * playerMoveSpeed of 0 or more makes the player walk from playerStartPosition towards
 * playerEndPosition while aiming (the move limit); a negative one keeps the player still.
 */
using UnityEngine;

public class TargetController : MonoBehaviour
{
    public Transform targetCenter;
    public float playerMoveSpeed = -1f;
    public Transform playerStartPosition;
    public Transform playerEndPosition;

    public virtual bool IsEnableTarget()
    {
        return gameObject.activeInHierarchy;
    }
}
