/*
 * Receives animation event calls and forwards them: kicks go to the player controller, sound names
 * go to the sound manager, and trigger and speed changes go to the Animator on this object.
 */
using UnityEngine;

public class AnimationUserController : MonoBehaviour {
	public PlayerController playerController;

	public Animation animation;
	public string animationName;

	private Animator animator;
	public float animationSpeed = 1.0f;

	void Awake() {
		if (null != animation) {
			animation[animationName].speed = animationSpeed;
		}

		animator = GetComponent<Animator>();
	}
	

	public void KickBall() {
		playerController.KickBall();
	}

	public void ChangeAnimation(string param) {
		// param has the form "chance,trigger". For example, "0.3,Jump" fires Jump when a roll from
		// 0 to 1 falls below 0.3.
		string[] paramArray = param.Split(',');

		if (Random.Range(0.0f, 1.0f) < float.Parse(paramArray[0], System.Globalization.CultureInfo.InvariantCulture)) {
			animator.SetTrigger(paramArray[1]);
		}
	}

	public void PlaySFX(string sfxName) {
		SoundManager.Instance.PlaySFX(sfxName);
	}

	public void SetAnimationSpeed(float aniSpeed) {
		animator.speed = aniSpeed;
	}

	public void ResetAnimationSpeed() {
		animator.speed = 1.0f;
	}
}
