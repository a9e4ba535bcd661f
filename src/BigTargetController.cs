/*
 * Multi-ring target whose child colliders are named by their index: a hit on child n scores (n +
 * 1) × 10, blinks that ring and disables the target until RecoveryTarget resets every blink. Awake
 * pairs each ring with its blink controller and material.
 */
using UnityEngine;

public class BigTargetController : MoveTargetController
{
    public GameObject[] bigTargetPoints;
    public bool isColliderBlick;
    public BlickEmissionController[] bigTargetEmissions;

    public bool isEnableCollider = true;

    public int criticalIndex = 2;

    private void Awake()
    {
        bigTargetEmissions = new BlickEmissionController[bigTargetPoints.Length];
        for (int i = 0; i < bigTargetPoints.Length; i++)
        {
            bigTargetEmissions[i] = bigTargetPoints[i].GetComponent<BlickEmissionController>();
            bigTargetEmissions[i].SetMaterial(bigTargetPoints[i].GetComponent<MeshRenderer>().material);
        }
        if(null != moveLineObject)
        {
            // The movement path line starts hidden.
            moveLineObject.gameObject.SetActive(false);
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

        // Child names must parse as integers that match their position in bigTargetPoints; child 2
        // scores 30 and, with the default criticalIndex, counts as critical.
        int bigIndex = int.Parse(targetObject.name);
        AddPoint(true, InGameManager.Instance.playerController.playerBall.transform.position, (bigIndex + 1) * 10, (bigIndex == criticalIndex));

        // Either blinks the hit child's own controller or looks the ring up by index in the cached
        // array.
        if (isColliderBlick)
        {
            targetObject.GetComponent<BlickEmissionController>().BlickStart();
        }
        else
        {
            bigTargetEmissions[bigIndex].BlickStart();
        }
        
        SoundManager.Instance.PlaySFX("Correct");

        isEnableCollider = false;
        isHitedTarget = true;
        StageController._instance.OnDestoryTarget(this.gameObject);
    }

    public override void RecoveryTarget()
    {
        base.RecoveryTarget();
        isEnableCollider = true;
        for (int i = 0; i < bigTargetEmissions.Length; i++)
        {
            bigTargetEmissions[i].ResetBlick();
        }
        isHitedTarget = false;
    }
}
