/*
 * Serializable set of window prefab references assigned in the Inspector and held by WindowsData;
 * each field is a Transform so it can be passed to Instantiate and parented directly.
 */
using UnityEngine;

[System.Serializable]
public class WindowPrefabs 
{
    public Transform settings;
    public Transform alert;
    public Transform confirm;
    public Transform confirmTextBtn;
    public Transform update;
    public Transform rate;
    public Transform guide;
    public Transform locationInfo;
    public Transform locationLockInfo;
    public Transform result;
    public Transform savePanel;
    public Transform pausePanel;
    public Transform news;
    public Transform questsWindow;
    public Transform locationUnlocked;
    public Transform socialWindow;
    public Transform authorizeWindow;

    public Transform achievementShareWindow;
    public Transform distanceShareWindow;
    public Transform firstPlaceShareWindow;
}
