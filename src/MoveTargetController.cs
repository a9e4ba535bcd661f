/*
 * A target that can move to and fro along moveOffset, scores when hit (through every ring of its
 * tunnels first), shows the points it gave, and can be recovered for another round.
 */
using UnityEngine;

public class MoveTargetController : TargetController
{
    public GameObject moveLineObject;
    public TunnelController[] tunnels = new TunnelController[0];
    public Vector3 moveOffset;
    public float moveSpeed;
    public bool isHitedTarget;

    private Vector3 startPosition;
    private float moveTime;

    void Start()
    {
        startPosition = transform.localPosition;
    }

    void Update()
    {
        if (moveSpeed <= 0 || isHitedTarget)
        {
            return;
        }

        moveTime += Time.deltaTime * moveSpeed;
        transform.localPosition = startPosition + moveOffset * Mathf.Sin(moveTime);
    }

    public override bool IsEnableTarget()
    {
        return base.IsEnableTarget() && !isHitedTarget;
    }

    /// <summary>
    /// True when the ball went through every ring in front of this target.
    /// </summary>
    public bool IsAllDestroyTunnel()
    {
        foreach (TunnelController tunnel in tunnels)
        {
            if (!tunnel.isThrowTunnel)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Gives the points to the player whose ball hit, the nearer of the two, and shows them.
    /// </summary>
    protected void AddPoint(bool isShowPopup, Vector3 popupPosition, int point, bool isCritical)
    {
        PlayerController rival = InGameManager.Instance.rivalPlayerController;
        bool isMainPlayer = rival == null || !rival.gameObject.activeInHierarchy
            || Vector3.Distance(InGameManager.Instance.playerController.playerBall.transform.position, transform.position)
               <= Vector3.Distance(rival.playerBall.transform.position, transform.position);

        InGameManager.Instance.AddScore(isMainPlayer, point);

        if (isShowPopup && isMainPlayer)
        {
            GameObject popup = Common.ResourceLoad("Prefabs/UI/ScorePopup", FileType.prefab, true) as GameObject;
            popup = Instantiate(popup, InGameManager.Instance.uiRoot.transform);
            popup.GetComponent<ScorePopupController>().Show(point, popupPosition, isCritical ? Color.yellow : Color.white, isCritical ? "PERFECT" : string.Empty);
        }
    }

    public virtual void RecoveryTarget()
    {
        isHitedTarget = false;
        OnEnableTarget(true);
    }

    public virtual void OnEnableTarget(bool flag)
    {
        foreach (EventController hitArea in GetComponentsInChildren<EventController>(true))
        {
            hitArea.gameObject.SetActive(flag);
        }
    }
}
