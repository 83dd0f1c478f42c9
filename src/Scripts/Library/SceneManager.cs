/*
 * Moves the game between the scenes listed in Scenes, loading each one asynchronously behind a
 * loader overlay. LoadScene saves the target scene and an optional callback, then starts
 * AsyncSceneLoad. That coroutine shows the loader unless the current scene is LoadScene, waits
 * half a second, loads the scene by its enum name, and then calls HideLoading. HideLoading plays
 * the overlay's "LoadingDone" animation after one second and only then runs the saved callback.
 * Loads from LoadScene and loads into LevelScene skip the automatic hide, so their callback waits
 * until HideLoading is called.
 */
using UnityEngine;
using System.Collections;

public class SceneManager : MonoBehaviour {

	/// <summary>
	/// Prefab for the overlay; its child named "Loader" holds the Animator that ShowLoading stores.
	/// </summary>
	[SerializeField] GameObject loaderPrefab;
	Animator						loadingAnimator;
	System.Action					callback;
	/// <summary>
	/// Set while the hide coroutine runs, so repeated HideLoading calls start only one.
	/// </summary>
	bool							isLoadingHide;
	
	public static SceneManager instance
	{
		get;
		private set;
	}

	public Scenes scene
	{
		get;
		private set;
	}

	void Awake ()
	{
		instance = this;
		scene = Scenes.LoadScene;
	}

	public void LoadScene(Scenes newScene, System.Action callback = null)
	{
		scene = newScene;
		// Each call replaces the previous callback, so a load started before an earlier hide
		// finishes takes over that hide's callback.
		this.callback = callback;
		StartCoroutine(AsyncSceneLoad(newScene.ToString()));
	}

	public void ShowStartScreen()
	{
		LoadScene(Scenes.StartScene);	
	}

	public void ShowMainMenu(System.Action callback = null)
	{
		LoadScene(Scenes.MainMenuScene, callback);	
	}

	public void ShowLevel(int levelID, int[] buffsID = null)
	{
		// The level id and buffs are set as statics before the load so LevelController can read
		// them after the scene opens.
		LevelController.id = levelID;
		LevelController.buffsID = buffsID;
		LoadScene(Scenes.LevelScene);	
	}

	public void ShowLoading()
	{
		if (loadingAnimator != null) {
			// Destroys the parent of the old animator, so the whole previous overlay goes before a
			// new one is made.
			Destroy(loadingAnimator.transform.parent.gameObject);
		}

		GameObject	loader = Instantiate(loaderPrefab, Vector3.zero, Quaternion.identity) as GameObject;
		loadingAnimator = loader.transform.FindChild("Loader").GetComponent<Animator>();
	}

	public void HideLoading()
	{
		if (!isLoadingHide) {
			StartCoroutine(HideLoadingIEnumenator());
		}
	}

	IEnumerator HideLoadingIEnumenator ()
	{
		isLoadingHide = true;
		yield return new WaitForSeconds(1f);
		if (loadingAnimator != null) {
			loadingAnimator.Play("LoadingDone");
		}
		isLoadingHide = false;
		if (callback != null) {
			callback();
		}
	}

	public void ReloadScene(System.Action callback = null)
	{
		// Reloads the last requested scene, which is LoadScene until the first LoadScene call.
		LoadScene(scene, callback);
	}

	IEnumerator AsyncSceneLoad(string sceneName)
	{
		// Stored before the load because the name changes once the new scene has loaded.
		string prevLevel = Application.loadedLevelName;

		if (Application.loadedLevelName != Scenes.LoadScene.ToString()) {
			ShowLoading();
		}

		yield return new WaitForSeconds(0.5f);

		AsyncOperation loadingOperation = Application.LoadLevelAsync(sceneName);
		yield return loadingOperation;

		// Example: going from MainMenuScene to StartScene hides the overlay, but going to
		// LevelScene or leaving LoadScene does not.
		if (prevLevel != Scenes.LoadScene.ToString() && sceneName != Scenes.LevelScene.ToString()) {
			HideLoading();
		}
	}
}

public enum Scenes
{
	LoadScene,
	StartScene,
	MainMenuScene,
	LevelScene
}
