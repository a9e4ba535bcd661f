/*
 * Loading overlay that hides itself after Common.LoadingWaitingTime seconds. Its optional close
 * callback runs once just before it hides.
 */
using UnityEngine;
using System;

public class LoadingTopPanel : MonoBehaviour {

	private float showLoadingTimer = 0.0f;
	public Action closeCallback = null;

	void Awake()
	{
		UIHelper.ResetForwardTweener( this.gameObject , true );		
	}

	void Start () 
	{
	}
	
	void Update () 
	{
	}

	void FixedUpdate()
	{
		if(  gameObject.activeInHierarchy == true )
		{
			// Inside FixedUpdate, Time.deltaTime returns the fixed step, so the timer counts real
			// physics time.
			showLoadingTimer+= Time.deltaTime;
			if( showLoadingTimer > Common.LoadingWaitingTime)
			{
				if( closeCallback != null )
				{
					closeCallback();
					closeCallback = null;
				}			
				gameObject.SetActive( false );
				showLoadingTimer = 0.0f;
			}
		}
	}
	
	/// <summary>
	/// Resetting here means every time the panel is shown it starts a fresh wait and has no
	/// leftover callback.
	/// </summary>
	void OnDisable()
	{
		showLoadingTimer = 0.0f;
		closeCallback = null;
	}
}
