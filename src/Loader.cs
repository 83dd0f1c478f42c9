/*
 * Shows a wait indicator by instantiating the UI/LoaderWait resource, and Hide destroys whichever
 * instance awoke last.
 */
using UnityEngine;
 
 public class Loader : MonoBehaviour {
 	
 	private static Loader instance;
 
 	public static void Show() {
 		GameObject.Instantiate(Resources.Load("UI/LoaderWait"));
 	}
 
 	void Awake() {
 		instance = this;
 	}
 
 	public static void Hide() {
 		// With nothing loaded yet, Hide does nothing.
 		if(instance != null) {
 			GameObject.Destroy(instance.gameObject);
 		}
 	}
 }
