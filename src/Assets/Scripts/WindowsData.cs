/*
 * Component exposing the WindowPrefabs set through its prefabs field.
 */
using UnityEngine;

public class WindowsData : MonoBehaviour 
{
    public WindowPrefabs prefabs;
}
