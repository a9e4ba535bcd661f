/*
 * Launches and steers a kicked ball: ReadyBall parks it kinematic at the shooter's ready spot,
 * StartFlyBall turns physics on and gives it one velocity change aimed at the swipe's end point,
 * and Update bends it sideways each frame until it passes that point's depth or touches something.
 * Contacts damp spin, stop the bend and shake the main player's camera once per shot.
 */
using UnityEngine;

public class BallController : MonoBehaviour
{
    public PlayerController playerController;

    public GameObject ballObject;
    public Rigidbody ballRigidbody;

    public GameObject ballTrailObject;
    public GameObject ballHitObject;
    public float disableTailPower;

    private float targetTotalDist;
    private Vector3 endBallPosition;

    public bool isCurved;
    private float curvedValue;
    private float kickPower;

    private bool isShakedCamera;

    private void Awake()
    {
        ballRigidbody = GetComponent<Rigidbody> ();
        ballRigidbody.maxAngularVelocity = 15;
        ballTrailObject.SetActive (false);
        ballHitObject.SetActive (false);
    }

	// Use this for initialization
	void Start ()
    {
        ReadyBall ();
    }

    public void ReadyBall()
    {
        GetComponent<SphereCollider>().enabled = false;
        ballRigidbody.isKinematic = true;
        ballTrailObject.SetActive (false);
        ballHitObject.SetActive (false);
        transform.position = playerController.shotReadyBallPosition.position + new Vector3 (0, 0.11f, 0);
        isShakedCamera = false;
    }

    public void StartFlyBall(SwipeKickTrailController kickCont)
    {
        GetComponent<SphereCollider>().enabled = true;

        endBallPosition = kickCont.ballEndPosition;

        // Kicks aimed beyond z -8 have their power held between 0.2 and 0.5.
        if (endBallPosition.z < -8f)// shot power down.
        {
            kickPower = Mathf.Clamp(kickCont.shotPower, 0.2f, 0.5f);
        }
        else
        {
            kickPower = kickCont.shotPower;
        }

        curvedValue = kickCont.spinPower;

        isCurved = true;
        ballRigidbody.isKinematic = false;
        ballTrailObject.SetActive(true);
        targetTotalDist = Vector3.Distance(transform.position, endBallPosition);

        // Converts power to launch degrees: 0.5 gives 17.5, and power above about 0.91 caps at 32.
        float kickAngle = Mathf.Clamp(kickPower * 35, 1, 32);
        // Adds a sideways push of 0.2 times spin that Update later bends back the other way; the
        // off-centre application point also sets the ball spinning.
        ballRigidbody.AddForceAtPosition(BallisticVel(endBallPosition, kickAngle) + new Vector3(curvedValue * 0.2f, 0, 0),
                                            transform.position + new Vector3(curvedValue, kickPower,0) / 2,
                                            ForceMode.VelocityChange);
    }

    /// <summary>
    /// Solves the flat range formula R = v² sin(2a) / g for speed, with the range adjusted by
    /// (height difference + 0.5) / tan(a), and aims along the flattened direction raised to the
    /// angle. Example: a level target 10 units ahead at 45 degrees gives range 10.5 and speed about
    /// 10.15.
    /// </summary>
    public Vector3 BallisticVel(Vector3 target, float angle)
    {
        Vector3 dir = target - transform.position;
        float h = dir.y;
        dir.y = 0;
        float dist = dir.magnitude;
        float a = angle * Mathf.Deg2Rad;
        dir.y = dist * Mathf.Tan(a);
        dist += (h + 0.5f) / Mathf.Tan(a);

        float vel = Mathf.Sqrt(dist * Physics.gravity.magnitude / Mathf.Sin(2 * a));
        return vel * dir.normalized;
    }
	
	// Update is called once per frame
	void Update ()
    {
        // Runs before the early returns, so the trail also turns off for a parked ball.
        ballTrailObject.SetActive(ballRigidbody.velocity.magnitude > disableTailPower);
        if (ballRigidbody.isKinematic)
            return;

        if (!isCurved)
            return;

        if (endBallPosition.z > transform.position.z)
        {
            // Lerp clamps its factor to 0..1, so kicks of 12 units or less divide by 1, while
            // multiplier 2 at 24 units divides by 1.5.
            float curveMuliter = Mathf.Lerp(InGameManager.Instance.curvedDistanceMulti, 1f ,12f / playerController.kickController.kickToTargetDistance);
            ballRigidbody.AddForce(new Vector3(-curvedValue * Time.deltaTime * 0.35f / curveMuliter, 0, 0), ForceMode.VelocityChange);
        }
        Debug.DrawRay(transform.position, ballRigidbody.velocity, Color.red);
    }

    void OnCollisionEnter(Collision collision)
    {
        // Any contact cuts spin to a fifth and ends the bend; the two layers below skip the shake.
        ballRigidbody.angularVelocity *= 0.2f;
        isCurved = false;
        if (collision.collider.gameObject.layer == LayerMask.NameToLayer("OutBallCollider") ||
            collision.collider.gameObject.layer == LayerMask.NameToLayer("BallEndPosition"))
        {
            return;
        }
        ShakeCamera();
    }

    void OnTriggerEnter(Collider collider)
    {
        if(collider.gameObject.layer == LayerMask.NameToLayer("AILayer"))
        {
            // into AILayer
            return;
        }
        ShakeCamera();
    }

    public void ChangeBallTexture(int itemIndex)
    {
        // A missing texture logs an error and leaves the current one in place.
        Texture ballTexture = Common.ResourceLoad("Graphics/Texture/Items/Ball_" + itemIndex.ToString(), FileType.psd, true) as Texture;
        if(null == ballTexture)
        {
            Debug.LogError("Not found texture of ball item : ball_" + itemIndex.ToString());
            return;
        }
        if(ballTexture == ballObject.GetComponent<MeshRenderer>().material.mainTexture)
        {
            return;
        }
        ballObject.GetComponent<MeshRenderer>().material.mainTexture = ballTexture;
    }

    private void ShakeCamera()
    {
        // Shakes once per shot until ReadyBall or StopShakeCamera clears the flag;
        // CameraController decays the value.
        if(playerController.isMainPlayer && isShakedCamera == false)
        {
            InGameManager.Instance.mainCamera.gameObject.GetComponent<CameraController>().shake = 0.025f;
            ballHitObject.SetActive(true);
            isShakedCamera = true;
        }
    }

    public void StopShakeCamera()
    {
        if(playerController.isMainPlayer && isShakedCamera)
        {
            InGameManager.Instance.mainCamera.gameObject.GetComponent<CameraController>().shake = 0.000f;
            isShakedCamera = false;
        }
    }
}
