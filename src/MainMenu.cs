/*
 * Builds a seven-item text menu on the main menu screen and reacts to clicks on it. Start lays out
 * the labels through StartMainMenu, registering each with the font manager, then plays the
 * attached AudioSource and starts a volume fade-in. Update hit-tests each label on mouse-button
 * release by its index in texts. Continue and New Game both fade the music out and load scene 1,
 * and Exit Game stops the music and quits. The other items only log.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(UIManager))]

public class MainMenu : MonoBehaviour
{
	[SerializeField]
	public UIManager uiManager;

	public UIManager fontManager;

	/// <summary>
	/// Index order is fixed by StartMainMenu: 0 Continue, 1 New Game, 2 Multiplayer, 3 Load Game, 4
	/// Options, 5 Credits, 6 Exit Game. Update relies on this order, so the list must be empty
	/// before Start or the hit boxes shift.
	/// </summary>
	public List<TextElement> texts = new List<TextElement>();
	public List<UIElement> GUIIElements = new List<UIElement>();

	public float guiSize = 1.0f;

	public bool clicked; 

    private void Start()
    {
		StartMainMenu();
		GetComponent<AudioSource>().Play ();
		StartCoroutine (FadeIn ());
    }

    private void Update()
    {
        
        // Labels are hit-tested as boxes extending from position.x by width, and downward from
        // position.y by one font row height.
        if (Input.GetMouseButtonUp(0)&& texts[1].position.x < Controls.mouse.x && texts[1].position.x + texts[1].width > Controls.mouse.x && texts[1].position.y > Controls.mouse.y && texts[1].position.y - fontManager.rowHeight < Controls.mouse.y)
        {
            Debug.Log("New Game");
			clicked = true;

			StartCoroutine (Change_Level ());
        }
        if (Input.GetMouseButtonUp(0) && texts[0].position.x < Controls.mouse.x && texts[0].position.x + texts[0].width > Controls.mouse.x && texts[0].position.y > Controls.mouse.y && texts[0].position.y - fontManager.rowHeight < Controls.mouse.y)
        {
            Debug.Log("Continue");
			clicked = true;

			StartCoroutine (Change_Level ());
        }
        if (Input.GetMouseButtonUp(0) && texts[2].position.x < Controls.mouse.x && texts[2].position.x + texts[2].width > Controls.mouse.x && texts[2].position.y > Controls.mouse.y && texts[2].position.y - fontManager.rowHeight < Controls.mouse.y)
        {
            Debug.Log("Multiplayer");
        }

        if (Input.GetMouseButtonUp(0) && texts[3].position.x < Controls.mouse.x && texts[3].position.x + texts[3].width > Controls.mouse.x && texts[3].position.y > Controls.mouse.y && texts[3].position.y - fontManager.rowHeight < Controls.mouse.y)
        {
            Debug.Log("Load Game");
        }
        if (Input.GetMouseButtonUp(0) && texts[4].position.x < Controls.mouse.x && texts[4].position.x + texts[4].width > Controls.mouse.x && texts[4].position.y > Controls.mouse.y && texts[4].position.y - fontManager.rowHeight < Controls.mouse.y)
        {
            Debug.Log("Options");
        }
        if (Input.GetMouseButtonUp(0) && texts[5].position.x < Controls.mouse.x && texts[5].position.x + texts[5].width > Controls.mouse.x && texts[5].position.y > Controls.mouse.y && texts[5].position.y - fontManager.rowHeight < Controls.mouse.y)
        {
            Debug.Log("Credits");
        }
        if (Input.GetMouseButtonUp(0)&& texts[6].position.x < Controls.mouse.x && texts[6].position.x + texts[6].width > Controls.mouse.x && texts[6].position.y > Controls.mouse.y && texts[6].position.y - fontManager.rowHeight < Controls.mouse.y)
        {
            Debug.Log("Exit Game");

            if (Input.GetMouseButtonUp(0))
            {
                GetComponent<AudioSource> ().Stop ();
            }
            Application.Quit();
        }
    }

    private void StartMainMenu()
    {
        // The UI manager is looked up in order: the serialized field, then a component on this
        // object, then GameData.uiManager. The first non-null one wins.
        if (uiManager == null)
        {
            uiManager = GetComponent<UIManager>();
        }

        if (uiManager == null)
        {
            uiManager = GameData.uiManager;
        }

        if (uiManager == null)
        {
            Debug.LogError("No ui manager was found");
        }

        if (fontManager == null)
        {
            fontManager = GameData.fontManager;
        }

        if (fontManager == null)
        {
            Debug.LogError("No font manager was found");
        }


        float fontHeight = fontManager.rowHeight;
        // Labels sit one row apart at ystart plus 6 down to 0 rows, shifted down 3.5 rows, so
        // Continue is 2.5 rows above ystart and Exit Game is 3.5 rows below it.
        float columnOffset = 7 * fontHeight / 2;
        float xstart;
        float ystart;

        // With screenStart (-5, -3) and screenEnd (5, 3), xstart is -5 + 0.5 = -4.5 and ystart is
        // 3 - 6 / 5 = 1.8, a fifth of the 6-unit height below the top edge.
        xstart = uiManager.screenStart.x + uiManager.screenEnd.x / 10;
        ystart = (uiManager.screenEnd.y - (uiManager.screenEnd.y + Mathf.Abs(uiManager.screenStart.y)) / 5);

        texts.Add(new TextElement());
        TextElement text = texts[texts.Count - 1];
        text.text = "Continue";
        text.position = new Vector2(xstart, ystart + fontHeight * 6 - columnOffset);

        fontManager.AddUIElement(text);

        texts.Add(new TextElement());
        text = texts[texts.Count - 1];
        text.text = "New Game";
        text.position = new Vector2(xstart, ystart + fontHeight * 5 - columnOffset);

        fontManager.AddUIElement(text);

        texts.Add(new TextElement());
        text = texts[texts.Count - 1];
        text.text = "Multiplayer";
        text.position = new Vector2(xstart, ystart + fontHeight * 4 - columnOffset);

        fontManager.AddUIElement(text);

        texts.Add(new TextElement());
        text = texts[texts.Count - 1];
        text.text = "Load Game";
        text.position = new Vector2(xstart, ystart + fontHeight * 3 - columnOffset);

        fontManager.AddUIElement(text);

        texts.Add(new TextElement());
        text = texts[texts.Count - 1];
        text.text = "Options";
        text.position = new Vector2(xstart, ystart + fontHeight * 2 - columnOffset);

        fontManager.AddUIElement(text);

        texts.Add(new TextElement());
        text = texts[texts.Count - 1];
        text.text = "Credits";
        text.position = new Vector2(xstart, ystart + fontHeight * 1 - columnOffset);

        fontManager.AddUIElement(text);

        texts.Add(new TextElement());
        text = texts[texts.Count - 1];
        text.text = "Exit Game";
        text.position = new Vector2(xstart, ystart + fontHeight * 0 - columnOffset);

        fontManager.AddUIElement(text);
    }

    /// <summary>
    /// Lowers the volume by 0.05 every half second. After the twentieth wait, about 10 seconds in,
    /// sec reaches 19 and scene 1 is loaded; by then the volume has dropped by 1.0.
    /// </summary>
    IEnumerator Change_Level(){

		for (int sec = 0; sec < 21; sec++) {
			GetComponent<AudioSource>().volume = gameObject.GetComponent<AudioSource> ().volume - 0.05f;
			yield return new WaitForSeconds (0.5f);

			if(sec>18){
				SceneManager.LoadScene (1);
			}
		}

	}

	/// <summary>
	/// After a 2-second delay, raises the volume by 0.02 every half second for 51 steps, about 25
	/// seconds, taking a silent source up to full volume.
	/// </summary>
	IEnumerator FadeIn(){
		yield return new WaitForSeconds(2);
		for (int sec = 0; sec < 51; sec++) {
			GetComponent<AudioSource>().volume = gameObject.GetComponent<AudioSource> ().volume + 0.02f;
			yield return new WaitForSeconds (0.5f);

		}
	}

    }
