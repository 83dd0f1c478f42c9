/*
 * Component holding the PanelPrefabs that PanelsDelegate reads in Awake.
 */
using UnityEngine;

public class PanelsData : MonoBehaviour 
{
	public PanelPrefabs prefabs;
}
