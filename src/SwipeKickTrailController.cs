/*
 * Reads the main player's swipe while isEnableController: where the finger lets go, seen from the
 * camera on the goal's plane, is where the ball goes; the faster the finger moves, the smaller the
 * shot power, which the ball reads as a flatter, faster shot; how far the swipe bows to one side is
 * the spin that curves the ball.
 */
using System.Collections.Generic;
using UnityEngine;

public class SwipeKickTrailController : MonoBehaviour
{
    public PlayerController playerController;
    public bool isEnableController;
    public float minSwipeLength = 100f;

    public Vector3 kickDirection;
    public float shotPower;
    public float spinPower;
    public Vector3 ballEndPosition;
    public float kickToTargetDistance;

    private readonly List<Vector3> swipePoints = new List<Vector3>();
    private float swipeStartTime;

    void Update()
    {
        if (!isEnableController || !playerController.isMainPlayer)
        {
            swipePoints.Clear();
            return;
        }

        if (Input.GetMouseButtonDown(0))
        {
            swipePoints.Clear();
            swipeStartTime = Time.time;
        }

        if (Input.GetMouseButton(0))
        {
            swipePoints.Add(Input.mousePosition);
        }
        else if (Input.GetMouseButtonUp(0))
        {
            swipePoints.Add(Input.mousePosition);
            Kick();
        }
    }

    private void Kick()
    {
        Vector3 start = swipePoints[0];
        Vector3 end = swipePoints[swipePoints.Count - 1];
        Vector3 swipe = end - start;
        Vector3 middle = swipePoints[(swipePoints.Count - 1) / 2] - start;
        float swipeTime = Mathf.Max(Time.time - swipeStartTime, 0.05f);
        swipePoints.Clear();

        if (swipe.magnitude < minSwipeLength || swipe.y <= 0)
        {
            return;
        }

        Ray ray = InGameManager.Instance.mainCamera.ScreenPointToRay(end);
        float goalDistance = (playerController.goalPosition.position.z - ray.origin.z) / ray.direction.z;
        ballEndPosition = ray.GetPoint(goalDistance);

        kickDirection = swipe.normalized;
        spinPower = Mathf.Clamp(Vector3.Cross(kickDirection, middle).z / 100f, -1.5f, 1.5f);
        shotPower = 1.4f - Mathf.Clamp(swipe.magnitude / swipeTime / 8000f, 0.2f, 1.2f);
        kickToTargetDistance = Vector3.Distance(playerController.playerBall.transform.position, ballEndPosition);

        playerController.StartKick();
    }

    public void KickControllCancel()
    {
        swipePoints.Clear();
    }
}
