/*
 * Camera that jitters while shake is positive and, after StartFollowCamera, moves toward a point
 * above and behind a target for a short clamped time while turning to face it. ResetFollowCamera
 * stops following and restores the local pose captured in OnEnable.
 */
using UnityEngine;

public class CameraController : MonoBehaviour
{
    public float damping;
    public float rotationDamping;
    public float shake;
    public float shakeAmount = 0.7f;
    public float decreaseFactor = 1.0f;

    private Transform camTransform;
    private Vector3 originalPos;
    private Quaternion originalRot;

    private float followTime = 0;
    private bool isFollow;
    private Transform lookAtTarget;

    public float height = 5.0f;
    public float distance = 5.0f;

    private void Awake()
    {
        // Check for incorrect setup/use.
        if (camTransform == null)
        {
            camTransform = GetComponent(typeof(Transform)) as Transform;
        }
    }

    void OnEnable()
    {
        // Saved here so ResetFollowCamera can undo both the follow movement and the accumulated
        // shake offsets.
        originalPos = camTransform.localPosition;
        originalRot = camTransform.localRotation;
    }

    public void ResetFollowCamera()
    {
        isFollow = false;
        followTime = 0;
        lookAtTarget = null;

        camTransform.localPosition = originalPos;
        camTransform.localRotation = originalRot;
    }

    public void StartFollowCamera(float followTime, Transform lookAtTarget)
    {
        isFollow = true;
        // Clamps the follow time: 0.5 becomes 0.6, 0.7 stays, 2 becomes 0.8, and any value at or
        // below 0.66 becomes 0.6.
        this.followTime = (followTime > 0.66f ? followTime : 0.6f);
        this.followTime = (this.followTime > 0.8f ? 0.8f : this.followTime);
        this.lookAtTarget = lookAtTarget;
    }

    void LateUpdate()
    {
        if (shake > 0)
        {
            // Offsets add up frame after frame; a shake of 0.025 with decreaseFactor 1 lasts about
            // 0.025 seconds.
            camTransform.localPosition += Random.insideUnitSphere * shakeAmount;
            shake -= Time.deltaTime * decreaseFactor;
        }
        else
        {
            shake = 0.0f;
        }

        if (isFollow == false)
            return;

        if(followTime > 0)
        {
            Vector3 wantedPos = lookAtTarget.position + new Vector3(0, height, -distance);
            transform.position = Vector3.Lerp(transform.position, wantedPos, Time.deltaTime * damping);
        }

        // Turning continues for one second after movement stops, until followTime drops past -1;
        // lookAtTarget must be set while following.
        if(followTime > -1)
        {
            Quaternion desiredRotation = Quaternion.LookRotation(lookAtTarget.position - transform.position, transform.up);
            transform.rotation = Quaternion.Slerp(transform.rotation, desiredRotation, Time.deltaTime * rotationDamping);
        }

        followTime -= Time.deltaTime;
    }
}
