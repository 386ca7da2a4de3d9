/*
 * On a left click over its collider, shows Loading and asynchronously loads map02.
 */
using UnityEngine;

public class MainMenuSelect : LoadingScreen
{
    public GameObject Loading;

    private void OnMouseOver()
    {
        if (Input.GetMouseButtonDown(0))
	{
	    this.Loading.gameObject.SetActive(true);
	    LoadLevelAsync("map02");
	}
    }
}
