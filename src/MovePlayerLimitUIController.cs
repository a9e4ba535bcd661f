/*
 * Shows how much distance is left before the player reaches the target's end point, as a label and
 * a gauge up to 800 wide. The gauge shades from cyan through orange to red. Initilaize records the
 * start and end points and the limit callback, and ResetLimitUIController refills the gauge.
 * Update tracks the player and calls the callback when the remaining distance falls to 0.1 or
 * less.
 */
using UnityEngine;
using System;

public class MovePlayerLimitUIController : MonoBehaviour {
	public UILabel moveLimitRemainPlayerLabel;
	public UISprite moveLimitRemainGage;
	
	private Vector3 startPos;
	private Vector3 endPos;
	public float maxDistance;
	public float currentDistance;
	
	private TargetController targetController;
	private PlayerController playerController;
	
	public Action CallbackLimitTime;
	
	public void Initilaize( TargetController targetController, PlayerController playerController, Action limitCallback )
	{
		// A missing target or negative move speed means there is no move limit, so the panel is
		// hidden.
		if( null == targetController || targetController.playerMoveSpeed < 0 )
		{
			gameObject.SetActive( false );		
			return;
		}
		
		startPos = targetController.playerStartPosition.transform.position;
		endPos = targetController.playerEndPosition.transform.position;
		
		CallbackLimitTime = limitCallback;
		this.playerController = playerController;
		this.targetController = targetController;
		
		ResetLimitUIController();
	}
	
	public void ResetLimitUIController()
	{
		if( null == targetController || targetController.playerMoveSpeed < 0 )
		{
			gameObject.SetActive( false );		
			return;
		}
		
		// The full start-to-end distance is the 100% mark for the gauge.
		maxDistance = Vector3.Distance( startPos, endPos );
		currentDistance = Vector3.Distance( startPos, endPos );
		
		moveLimitRemainPlayerLabel.text = maxDistance.ToString( "0.0" );
		moveLimitRemainGage.width = 800;
		gameObject.SetActive( true );
		moveLimitRemainGage.color = NGUIMath.HexToColor( 0x00DFFFFF );
	}
	
	void Update () {
		
		// After the limit is reached, Update stops early, so CallbackLimitTime fires only once per
		// reset.
		if( 0.1f >= currentDistance )
			return;
	
		currentDistance = Vector3.Distance( playerController.transform.position, endPos );
		float currentPercent = currentDistance / maxDistance;
		moveLimitRemainPlayerLabel.text = currentDistance.ToString( "0.0" );
		// Width scales with the remaining fraction: max 20 and remaining 5 give 0.25, so the width
		// is 200.
		moveLimitRemainGage.width = (int)(800 * currentPercent);
		 
		// Above half, the colour goes from orange at 0.5 to cyan at 1. Below half, it goes toward
		// red: at 0.25 it is midway from orange to red.
		if( currentPercent > 0.5f )
		{
			moveLimitRemainGage.color = Color.Lerp( NGUIMath.HexToColor( 0xFFAE00FF ), NGUIMath.HexToColor( 0x00DFFFFF ), (currentPercent-0.5f)/0.5f );
		}
		else
		{
			moveLimitRemainGage.color = Color.Lerp( NGUIMath.HexToColor( 0xFFAE00FF ), NGUIMath.HexToColor( 0xFF0000FF ), (0.5f-currentPercent)/0.5f );
		}
		
		if( currentDistance <= 0.1f )
		{
			moveLimitRemainPlayerLabel.text = "0.0";
			moveLimitRemainGage.width = 0;
			CallbackLimitTime();
		}
	}
}
