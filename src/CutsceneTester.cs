/*
 * Plays the assigned cutscene the first time Space is pressed while the active flag is set; the
 * isPlayed latch blocks any replay for the rest of play.
 */
using UnityEngine;

public class CutsceneTester : MonoBehaviour {
    [SerializeField]
    private string howToUse = "Press Space to active this cutscene. Works only once per play";
    [SerializeField]
    private bool active;
    [SerializeField]
    private Cutscene cutscene;

    private bool isPlayed;

    public void Update()
    {
        if (active)
        {
            if (isPlayed == false)
            {
                if (cutscene != null)
                {
                    if (Input.GetKeyDown(KeyCode.Space))
                    {
                        isPlayed = true;
                        cutscene.Play();
                    }
                }
            }
        }
    }
}
