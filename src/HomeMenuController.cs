/*
 * Each time this menu is enabled, it redraws the ability graph from the main user's three ability
 * values.
 */
using UnityEngine;

public class HomeMenuController : MonoBehaviour {
	
	public AbilityInfoController abilityGraph;

	void OnEnable() {
		// Order matters: power, curved, then accuracy map to the graph's parameters positionally.
		abilityGraph.SetLineGraph (Common.mainUserInfo.powerAbility,  
			Common.mainUserInfo.curvedAbility, 
			Common.mainUserInfo.accuracyAbility);
	}
}
