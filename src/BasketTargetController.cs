/*
 * Basket-style target that awards a fixed point value once when the ball reaches a child trigger,
 * but only after the base class reports every tunnel destroyed; it then disables itself until
 * RecoveryTarget. Both the value and the visible point panel come from the basketPoint enum
 * member.
 */
using UnityEngine;

public class BasketTargetController : MoveTargetController
{
    public GameObject explosionEffect;
    public Points basketPoint;

    public GameObject[] pointPanels;
    public GameObject pointPanel;
    private int addPointValue;

    public bool isEnableCollider = true;

    public Points alretMinPoint = Points.Size;

    private void Awake()
    {
        // Takes the text after the first P in the member's name, so a member named P20 scores 20;
        // each member used needs that form.
        addPointValue = int.Parse(basketPoint.ToString().Split(new char[] { 'P' })[1]);
        for (int i = 0; i < pointPanels.Length; i++)
        {
            // Only the panel whose index equals the member's ordinal stays shown.
            pointPanels[i].SetActive(((int)basketPoint) == i);
        }
    }

    void OnTriggerEnterToChild(Collider collider)
    {
	}

    void OnTriggerEnterToChildHitTarget(GameObject targetObject)
    {
        if (isEnableCollider == false)
        {
            return;
        }

        if (!IsAllDestroyTunnel())
        {
            return;
        }

        // The last argument flags members whose ordinal reaches alretMinPoint's.
        AddPoint(true, InGameManager.Instance.playerController.playerBall.transform.position, addPointValue, ((int)basketPoint) >= (int)alretMinPoint);
        SoundManager.Instance.PlaySFX("InBasketTarget");

        isEnableCollider = false;
        isHitedTarget = true;
        explosionEffect.SetActive(true);
        StageController._instance.OnDestoryTarget(this.gameObject);
    }

    public override void RecoveryTarget()
    {
        base.RecoveryTarget();
        isEnableCollider = true;
        isHitedTarget = false;
        explosionEffect.SetActive(false);
    }

    public override void OnEnableTarget(bool flag)
    {
        base.OnEnableTarget(flag);
        if (null != pointPanel)
        {
            pointPanel.SetActive(flag);
        }
    }

    void OnDrawGizmos()
    {
        // Repeats the Awake setup in the editor so the panels follow the inspector choice.
        addPointValue = int.Parse(basketPoint.ToString().Split(new char[] { 'P' })[1]);
        for (int i = 0; i < pointPanels.Length; i++)
        {
            pointPanels[i].SetActive(((int)basketPoint) == i);
        }
    }
}
