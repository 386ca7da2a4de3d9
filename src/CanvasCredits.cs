using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


public class CanvasCredits : MonoBehaviour {

    public float scrollSpeed = 5f;
    public float maxTimeInCredits = 75f;

    public Image SkipGraphic;
    public float SkipHoldTime = 3f;
    /// <summary>
    /// Resets whenever Space is released, so the skip needs one continuous hold of SkipHoldTime
    /// seconds.
    /// </summary>
    private float holdTimer = 0;
    [SerializeField]
    private float timeElapsedInThisScene = 0f;
    private GameObject scrollThis;

    void Awake()
    {
        // Scrolls the object named "ScrollThis". Update fails if that object is missing.
        scrollThis = GameObject.Find("ScrollThis");
        Cursor.lockState = CursorLockMode.Locked; // Lock the cursor
        Cursor.visible = false; // Let the player know they can't click things at the moment

    }

    void Update () {

          //Skip detection
          if (Input.GetKey(KeyCode.Space))
          {
              holdTimer += Time.deltaTime;
          }
          else
          {
              holdTimer = 0;
          }

          if (SkipGraphic != null)
          {
              SkipGraphic.fillAmount = Mathf.Clamp01(holdTimer / SkipHoldTime);
          }

          // Loads the main menu and restores the cursor on either a held skip or a timeout. Update
          // keeps running until the load completes.
          if (holdTimer >= SkipHoldTime || timeElapsedInThisScene >= maxTimeInCredits)
          {
              Cursor.lockState = CursorLockMode.None; // Unhide and unlock the cursor
              Cursor.visible = true; // Let the player know they can now use the cursor again
              SceneManager.LoadScene("CanvasMainMenu");
          }

        var deltaMove= 0f;
                // Screen.height/100 is integer division, so the speed steps per 100 pixels. For
                // example, 1080 gives 10 × 5 = 50 units a second.
                deltaMove = (Screen.height/100) * scrollSpeed * Time.deltaTime;
        scrollThis.transform.position     += new Vector3(0, deltaMove,0);

        timeElapsedInThisScene += Time.deltaTime;
	}
}
