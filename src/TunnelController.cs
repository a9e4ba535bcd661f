/*
 * Runs a ring target that lights up and breaks once per activation. OnEnable calls ResetTunnel,
 * which restores the dim ring colours and clears isThrowTunnel. The first call to
 * OnTriggerEnterToChild recolours the ring, shakes the main camera, spawns a broken-ring prefab
 * whose pieces get pushed and spun, and plays a glass sound. isThrowTunnel then blocks further
 * calls until the next reset. Separately, Update slides the inner ring back and forth between
 * startPos and endPos, and OnDrawGizmos keeps those markers and the target's centre in step while
 * editing.
 */
using UnityEngine;

public class TunnelController : MonoBehaviour {
	public bool isThrowTunnel = false;
	public Vector3 addBreakForce;

	public GameObject ringMaterial;
	public GameObject ringInnerMaterial;

	public Transform startPos;
	public Transform endPos;
	public bool isEndDir = false;

	float currentTime;
	public float moveTime = 5f;

	void Awake() {
		
	}


	public void ResetTunnel() {
		isThrowTunnel = false;
		ringMaterial.GetComponent<MeshRenderer>().material.SetColor("_Color", NGUIMath.HexToColor(0x929292FFu));
		ringInnerMaterial.GetComponent<MeshRenderer>().material.SetColor("_TintColor", NGUIMath.HexToColor(0x11111117u));
	}


	void OnEnable() {
		ResetTunnel();
	}

	/// <summary>
	/// Only the first call after a reset does anything; the flag is set before the pieces are
	/// spawned, so one pass makes a single break.
	/// </summary>
	void OnTriggerEnterToChild(Collider collider) {
		if(isThrowTunnel) return;

		ringMaterial.GetComponent<MeshRenderer>().material.SetColor("_Color", NGUIMath.HexToColor(0x00D5FFFFu));
		ringInnerMaterial.GetComponent<MeshRenderer>().material.SetColor("_TintColor", NGUIMath.HexToColor(0xFFFFFF00u));
		InGameManager.Instance.mainCamera.gameObject.GetComponent<CameraController>().shake = 0.025f;
		isThrowTunnel = true;

		GameObject breakTunnel = Common.ResourceLoad("Prefabs/Objects/TunnelTarget_Break", FileType.prefab, true) as GameObject;
		breakTunnel = Instantiate(breakTunnel) as GameObject;
		breakTunnel.transform.position = this.transform.position;
		breakTunnel.transform.localScale = ringInnerMaterial.transform.localScale;
		breakTunnel.transform.rotation = this.transform.rotation;
		// The copy takes the inner ring's scale and this object's rotation, then turns a further
		// 90 degrees about its own right axis.
		breakTunnel.transform.Rotate(Vector3.right, 90);

		for(int i = 0; i < breakTunnel.transform.childCount; i++) {
			Transform child = breakTunnel.transform.GetChild(i);
			Rigidbody rigid = child.GetComponent<Rigidbody>();

			// Each piece is pushed outward from the centre along this object's forward axis. For
			// example, with forward (0,0,1) and a piece at local (0.2,0.4,0), the force is
			// (0.3,0.6,1); then y is multiplied by addBreakForce.y and z is replaced by
			// addBreakForce.z.
			Vector3 force = this.transform.forward + child.transform.localPosition * 1.5f;
			force.y *= addBreakForce.y;
			force.z  = addBreakForce.z;
			rigid.AddForce(force);
			rigid.AddRelativeTorque(
				Random.Range(-50f, 50f),
				Random.Range(-360f, 360f),
				Random.Range(-360f, 360f)
			);
		}

		// The integer Random.Range excludes its upper bound, so this picks CrashGlass_00 or
		// CrashGlass_01.
		SoundManager.Instance.PlaySFX("CrashGlass_" + Random.Range(0, 2).ToString("00"), 0f, false, 0f);
	}

	void Update() {
		// A moveTime of -1, or a missing marker, keeps the inner ring still.
		if(null == startPos || null == endPos || moveTime == -1)
			return;

		Vector3 vec;
		if(isEndDir) {
			// Lerp clamps t to 0..1, so with moveTime 5 the ring is halfway after 2.5 s and then
			// holds at the far marker until the check below reverses it.
			vec = Vector3.Lerp(startPos.localPosition, endPos.localPosition, currentTime / moveTime);
		}
		else {
			vec = Vector3.Lerp(endPos.localPosition, startPos.localPosition, currentTime / moveTime);
		}

		ringInnerMaterial.transform.localPosition = vec;

		currentTime += Time.deltaTime;

		// The turn is tested on world x, while the lerp uses local positions; resetting
		// currentTime makes the next leg start from the marker just reached.
		if(ringInnerMaterial.transform.position.x >= endPos.position.x && isEndDir) {
			isEndDir = false;
			currentTime = 0;
		}
		else if(ringInnerMaterial.transform.position.x <= startPos.position.x && !isEndDir) {
			isEndDir = true;
			currentTime = 0;
		}
	}

	void OnDrawGizmos() {
		// Values of moveTime between -1 and 1 leave the markers and position as they are; only
		// values above 1 recentre the target midway between the markers.
		if(null != startPos && moveTime == -1) {
			startPos.gameObject.SetActive(false);
			endPos.gameObject.SetActive(false);
		}
		else if(moveTime > 1){
			if(null == startPos || null == endPos) return;

			Vector3 cPostion = (startPos.position + endPos.position) / 2;
			this.transform.position = cPostion;
		
			startPos.gameObject.SetActive(true);
			endPos.gameObject.SetActive(true);
		}
	}
}
