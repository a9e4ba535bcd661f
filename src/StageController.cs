/*
 * Runs the targets of a stage. After every kick OnResetTarget readies the next round: the rings
 * light down, a target that was hit leaves the career stage for good (in the mini-game and in
 * multiplayer it comes back), and the first target still standing becomes the one the player
 * shoots at, from its start position.
 */
using UnityEngine;

public class StageController : MonoBehaviour
{
    public static StageController _instance;

    public GameObject[] targetObjects;
    public TargetController currentTargetControler;
    public Transform currentBallPosition;
    public Transform playerPosition;
    public Transform rivalPlayerPosition;
    public Transform goalKeeper;

    void Awake()
    {
        _instance = this;
    }

    public Vector3 GetPlayerPosition()
    {
        if (null != currentTargetControler && null != currentTargetControler.playerStartPosition)
        {
            return currentTargetControler.playerStartPosition.position;
        }
        return playerPosition.position;
    }

    public Vector3 GetRivalPlayerPosition()
    {
        return rivalPlayerPosition.position;
    }

    public void ResetGoalKeeper(Vector3 playerPosition)
    {
        if (null == goalKeeper)
        {
            return;
        }

        Vector3 lookPosition = playerPosition;
        lookPosition.y = goalKeeper.position.y;
        goalKeeper.LookAt(lookPosition);
    }

    public void OnResetTarget()
    {
        bool isRecovery = Common.gamePlayMode != GamePlayMode.Single_Stage;
        currentTargetControler = null;

        foreach (GameObject targetObject in targetObjects)
        {
            MoveTargetController target = targetObject.GetComponent<MoveTargetController>();
            foreach (TunnelController tunnel in target.tunnels)
            {
                tunnel.ResetTunnel();
            }

            if (target.isHitedTarget && isRecovery)
            {
                target.RecoveryTarget();
            }
            target.OnEnableTarget(!target.isHitedTarget);

            if (null == currentTargetControler && target.IsEnableTarget())
            {
                currentTargetControler = target;
            }
        }

        currentBallPosition = InGameManager.Instance.playerController.shotReadyBallPosition;
    }

    public void OnStartKick(PlayerController kickPlayer)
    {
        currentBallPosition = kickPlayer.playerBall.transform;
    }

    public void OnDestoryTarget(GameObject targetObject)
    {
        InGameManager.Instance.ShakeCamera();
    }

    public int GetActiveTargetCount()
    {
        int count = 0;
        foreach (GameObject targetObject in targetObjects)
        {
            if (targetObject.GetComponent<TargetController>().IsEnableTarget())
            {
                count++;
            }
        }
        return count;
    }
}
