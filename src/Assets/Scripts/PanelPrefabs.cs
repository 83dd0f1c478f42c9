/*
 * Serializable set of panel prefabs; each field is instantiated by one PanelsDelegate Show method.
 */
using UnityEngine;

[System.Serializable]
public class PanelPrefabs  
{
	public Transform locations;
	public Transform bankCoins;
	public Transform bankMoneys;
	public Transform topFriends;
	public Transform quests;
	public Transform authPanel;
	public Transform boostsPanel;
	public Transform appearancesPanel;
	public Transform skillsPanel;
}
