/*
 * A player on the pitch, the main player or the multiplayer rival: dressed from its UserInfo, it
 * faces the goal, keeps its ball at its feet until the kick, walks on while the stage's move limit
 * runs, and kicks when its kick controller says so (the kick animation's event calls KickBall).
 */
using UnityEngine;

public class PlayerController : MonoBehaviour
{
    public Animator animator;
    public SwipeKickTrailController kickController;
    public BallController playerBall;
    public PlayerPartsController playerPartsController;
    public Transform shotReadyBallPosition;
    public Transform goalPosition;

    public bool isMainPlayer;
    public bool isTargetLookat = true;
    public int currentScore;
    public int remainBall;
    public UserInfo userInfo;

    public void ResetCurrentData()
    {
        currentScore = 0;
        remainBall = Common.currentStageData.limitBall;
    }

    public void Initialize(UserInfo userInfo)
    {
        this.userInfo = userInfo;
        playerPartsController.AllResetPlayerParts(userInfo.equipItemIndexs);
        playerBall.ChangeBallTexture(userInfo.equipItemIndexs[(int)PlayerPartsType.Ball]);
        KickReadyPlayer();
        kickController.isEnableController = isMainPlayer;
    }

    public void KickReadyPlayer()
    {
        animator.Play("Idle");
        isTargetLookat = true;
        kickController.KickControllCancel();
        playerBall.ReadyBall();
    }

    public void StartKick()
    {
        kickController.isEnableController = false;
        animator.Play("Kick");
    }

    public void KickBall()
    {
        playerBall.StartFlyBall(kickController);
        SoundManager.Instance.PlaySFX("Kick");
        if (isMainPlayer)
        {
            InGameManager.Instance.KickStartBall();
        }
    }

    void Update()
    {
        if (isTargetLookat)
        {
            Vector3 lookPosition = goalPosition.position;
            lookPosition.y = transform.position.y;
            transform.LookAt(lookPosition);
        }

        if (playerBall.ballRigidbody.isKinematic)
        {
            playerBall.transform.position = shotReadyBallPosition.position + new Vector3(0, 0.11f, 0);
        }

        TargetController target = null == StageController._instance ? null : StageController._instance.currentTargetControler;
        if (isMainPlayer && kickController.isEnableController && null != target && target.playerMoveSpeed > 0 && null != target.playerEndPosition)
        {
            transform.position = Vector3.MoveTowards(transform.position, target.playerEndPosition.position, target.playerMoveSpeed * Time.deltaTime);
        }
    }
}
