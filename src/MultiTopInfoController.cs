/*
 * Has no behaviour: its Start and Update hooks are empty.
 */
using UnityEngine;

public class MultiTopInfoController : MonoBehaviour {
	void Start () {
	}
	
	void Update () {	
	}
}
