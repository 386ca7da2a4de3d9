/*
 * Shows a loading screen while a scene loads in the background, and switches to it only after a
 * key press. LoadLevelAsync removes leftover DisableScripts and SceneProgressLoader components
 * from the persistent object, then starts the LoadLevel coroutine. That coroutine shows the
 * screen, drives the progress bar, adds a fresh disabled SceneProgressLoader, waits for input and
 * then lets the scene activate. Show and Hide set the same three object lists in opposite ways,
 * and Hide also clears the stored operation.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LoadingScreen : MonoBehaviour
{
	private AsyncOperation loadingOperation;
	public AsyncOperation LoadingOperation
	{
		get { return loadingOperation; }
	}

	[SerializeField]
	private string levelName;
	public bool noVideo;
	public bool requireKeyPress = true;
	[SerializeField]
	private InterfaceObject BarOfProgressBar;
	[SerializeField]
	private List<GameObject> ObjectsToActivate;
	[SerializeField]
	private List<GameObject> ObjectsToDeactivate;

	[SerializeField]
	private List<GameObject> PressAnyKeyObjects;
	/// <summary>
	/// With noVideo set, loading starts as soon as this object wakes; otherwise the screen stays
	/// hidden until LoadLevelAsync is called.
	/// </summary>
	void Awake()
	{
		if (noVideo)
			LoadLevelAsync(levelName);
		else
			Hide();
	}

	public void LoadLevelAsync(string levelName)
	{
		// A stored operation means a load is already underway, so repeat calls are ignored until
		// Hide clears it.
		if (loadingOperation != null) return;
		Debug.Log("Loading level: " + levelName);
		if (PermanentInfo.instance)
		{
			if (PermanentInfo.instance.GetComponent<DisableScripts>())
			{
				Debug.Log("Destroying DisableScripts");
				Destroy(PermanentInfo.instance.GetComponent<DisableScripts>());
			}
			if (PermanentInfo.instance.GetComponent<SceneProgressLoader>())
			{
				Debug.Log("Destroying SceneProgressLoader");
				Destroy(PermanentInfo.instance.GetComponent<SceneProgressLoader>()); // To properly destroy custom loaders so no copies are made
			}
		}
		StartCoroutine(LoadLevel(levelName));
	}

	IEnumerator LoadLevel(string levelName)
	{
		Show();
		// Waiting one frame lets the shown screen render before the load begins.
		yield return null;

		Debug.Log("Before Load..");
		if (PermanentInfo.instance == null)
		{
			Debug.LogWarning("PERMANENT INFO NOT FOUND");
		}
		if (PermanentInfo.instance != null)
		{
			PermanentInfo.instance.KeepInventoryItems();
		}

		loadingOperation = Application.LoadLevelAsync(levelName);
		// While activation is held back, Unity stops reporting progress at 0.9, so the loop below
		// ends there rather than at 1.
		loadingOperation.allowSceneActivation = false;
		while (loadingOperation.progress < 0.9f)
		{
			// Scaling by 1.1 stretches the 0 to 0.9 range to nearly full width: progress 0.45
			// gives width 0.495, and 0.9 gives 0.99.
			if (BarOfProgressBar != null) BarOfProgressBar.CustomScale = new Vector2(loadingOperation.progress * 1.1f, 1);
			yield return null;
		}
		if (BarOfProgressBar != null) BarOfProgressBar.CustomScale = new Vector2(1, 1);


		if (PermanentInfo.instance != null)
		{
			Debug.Log("Preparing scene loader..");
			// The loader is added disabled; skipLoad is set when there is no save object or no
			// save in it.
			PermanentInfo.instance.gameObject.AddComponent<SceneProgressLoader>().enabled = false;
			if (WIPSaveGame.Instance == null || WIPSaveGame.Instance.save == null)
			{
				PermanentInfo.instance.gameObject.GetComponent<SceneProgressLoader>().skipLoad = true;
			}
		}

		Debug.Log("Level loaded, press any key");
		foreach (GameObject obj in PressAnyKeyObjects)
		{
			InterfaceObject o = obj.GetComponent<InterfaceObject>();
			if (o != null) o.SetActive(true, false);
			else obj.SetActive(true);
		}
		if (requireKeyPress)
		while (!Input.anyKeyDown || Input.GetKey(KeyCode.T))
			yield return null;
		foreach (GameObject obj in PressAnyKeyObjects)
		{
			obj.SetActive(false);
		}
		Debug.Log("Any key pressed");
		// The scene switch can only happen after this, and DisableScripts is added to the
		// persistent object afterwards.
		loadingOperation.allowSceneActivation = true;
		Debug.Log("allowSceneActivation = true");

		if (PermanentInfo.instance != null)
		{
			Debug.Log("Disabling scripts...");
			PermanentInfo.instance.gameObject.AddComponent<DisableScripts>();
		}
	}

	private void Show()
	{
		foreach (GameObject obj in ObjectsToActivate)
		{
			InterfaceObject o = obj.GetComponent<InterfaceObject>();
			if (o != null) o.SetActive(true, false);
			else obj.SetActive(true);
		}
		foreach (GameObject obj in ObjectsToDeactivate)
		{
			InterfaceObject o = obj.GetComponent<InterfaceObject>();
			if (o != null) o.SetActive(false, false);
			else obj.SetActive(false);
		}
        foreach (GameObject obj in PressAnyKeyObjects)
        {
            InterfaceObject o = obj.GetComponent<InterfaceObject>();
            if (o != null) o.SetActive(false, false);
            else obj.SetActive(false);
        }
        if (BarOfProgressBar != null) BarOfProgressBar.CustomScale = new Vector2(0, 1);
	}
	private void Hide()
	{
		foreach (GameObject obj in ObjectsToActivate)
		{
			obj.SetActive(false);
		}
		foreach (GameObject obj in ObjectsToDeactivate)
		{
			obj.SetActive(true);
		}
		foreach (GameObject obj in PressAnyKeyObjects)
		{
			obj.SetActive(false);
		}
		loadingOperation = null;
	}
}
