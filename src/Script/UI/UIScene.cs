using UnityEngine;

public class UIScene : MonoBehaviour {
}
