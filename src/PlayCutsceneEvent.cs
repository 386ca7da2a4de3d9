/*
 * Plays the cutscene on every firing, or, with playOnlyOnce set, only while its played count is
 * still zero.
 */
using UnityEngine;

public class PlayCutsceneEvent : EventBase
{
    [SerializeField]
    private Cutscene cutscene;

    [SerializeField]
    private bool playOnlyOnce;

    public Cutscene getCutscene
    {
        get
        {
            return cutscene;
        }
    }
    public override void FireEvent()
    {
        if ((playOnlyOnce && cutscene.PlayedCount == 0) || (playOnlyOnce == false))
        {
            cutscene.Play();
        }
    }
}
