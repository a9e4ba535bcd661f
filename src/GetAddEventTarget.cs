/*
 * Bonus target that, when struck, grants the extra ball, cash, gold or time matching its type,
 * plays sounds, shatters into physics pieces and hides until ResetTarget or EnableTarget turns it
 * back on. Update keeps it turned toward the current ball position.
 */
using UnityEngine;

public class GetAddEventTarget : MonoBehaviour
{
    public AddEventType type;
    public GameObject targetImage;

    public int breakTargetCount;

    public bool isTriggerEnable = true;

    // Use this for initialization
    void Awake ()
    {
        ResetTarget();
    }

    public void EnableTarget(bool isEnable)
    {
        isTriggerEnable = isEnable;
        targetImage.SetActive(isEnable);
    }

    public void ResetTarget()
    {
        isTriggerEnable = true;
        targetImage.SetActive(true);
    }

    void OnTriggerEnterToChild(Collider collider)
    {
        if(isTriggerEnable == false)
        {
            return;
        }

        // The amount is the numeric value of the AddEventValue member named like the type, so type
        // Ball reads AddEventValue.Ball.
        int addValue = (int)Assets.Scripts.Util.EnumUtil<AddEventValue>.Parse(type.ToString());
        switch (type)
        {
            case AddEventType.Ball:
                // Extra balls also refresh the top bar count, and time adds to the running timer.
                InGameManager.Instance.playerController.remainBall += addValue;
                InGameManager.Instance.topInfoController.SetRemainBallCount(InGameManager.Instance.playerController.remainBall);
                break;
            case AddEventType.Dia:
                Common.mainUserInfo.SetUserCash(addValue, "InGmaeBonus");
                break;
            case AddEventType.Gold:
                Common.mainUserInfo.SetUserGold(addValue, "InGmaeBonus");
                break;
            case AddEventType.Time:
                InGameManager.Instance.timmerController.currentRemainTime += addValue;
                break;
            default:
                break;
        }
        InGameManager.Instance.ViewGetBonusAlret(type, addValue);
            
        SoundManager.Instance.PlaySFX("CrashTarget_00");
        SoundManager.Instance.PlaySFX("BonusGetItem");

        GameObject targetBreak = Common.ResourceLoad("Prefabs/Objects/BonusTarget_Break", FileType.prefab, true) as GameObject;
        // Pieces spawn as children, turned -90 degrees on x and scaled to match the target.
        targetBreak = Instantiate(targetBreak, transform.position, transform.rotation, transform);
        targetBreak.transform.Rotate(new Vector3(-90, 0, 0));
        targetBreak.transform.localScale = transform.localScale;

        for (int i = 0; i < targetBreak.transform.childCount; i++)
        {
            Transform child = targetBreak.transform.GetChild(i);
            Rigidbody childRigidbody = child.GetComponent<Rigidbody>();
            // Pushes each piece away from the centre, with the vertical part multiplied by ten and
            // z fixed at 0.5: a piece at local (0.1, 0.2, 0) gets force (-0.2, -4, 0.5).
            Vector3 addDirection = new Vector3(0, 0, 5) + child.transform.localPosition * -2;
            addDirection.y = addDirection.y * 10;
            addDirection.z = 0.5f;
            childRigidbody.AddForce(addDirection) ;
            childRigidbody.AddRelativeTorque(Random.Range(-50f, 50f), Random.Range(-360f, 360f), Random.Range(-360f, 360f));
        }

        targetImage.SetActive(false);
        isTriggerEnable = false;
        // Counts hits over the target's lifetime; ResetTarget does not clear it.
        breakTargetCount++;
    }

    void Update()
    {
        // Skips frames that have no stage or no current ball marker.
        if (null == InGameManager.Instance.stageController || null == InGameManager.Instance.stageController.currentBallPosition)
        {
            return;
        }
        Vector3 targetRotatePosition = InGameManager.Instance.stageController.currentBallPosition.position;
        // Matching heights keeps the turn to yaw only.
        targetRotatePosition.y = transform.position.y;

        transform.LookAt(targetRotatePosition, Vector3.up);
    }
}
