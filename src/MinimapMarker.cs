/*
 * Plays a sprite animation that bounces between the first and last frame for a set number of
 * steps, then repeats for a set number of loops. NextFrame is meant to be called once per frame.
 * It adds Time.deltaTime until FrameDelay is reached, then moves one frame and counts down
 * AnimationLength. At zero, it either starts another loop from the stored start length or sets
 * Done.
 */
using UnityEngine;

public class MinimapMarker
{
    public UnityEngine.Color AnimationColor;

    private int startLength;

    private float frameDelaytimer;

    public Sprite[] Animation { get; private set; }

    public Sprite CurrentFrame { get; private set; }

    public int CurrentAnimationIndex { get; private set; }

    public float FrameDelay { get; set; }

    public int AnimationLength { get; private set; }

    public int AnimationLoops { get; private set; }

    public  bool Reverse { get; private set; }

    public bool Done { get; private set; }

    public MinimapEventMarkerType Type { get; private set; }

    public MinimapMarker(Sprite[] animation, int lenght, MinimapEventMarkerType type, int loops)
    {
        this.Reverse = false;
        this.Animation = animation;
        this.AnimationLength = lenght;
        this.startLength = lenght;
        this.Type = type;
        this.AnimationLoops = loops;
        this.frameDelaytimer = 0;
        // The animation array must not be empty.
        this.CurrentFrame = animation[0];
    }

    public void NextFrame()
    {
        // The call that steps does not add its own deltaTime, and a FrameDelay of 0 steps on every
        // call. With three sprites, length 4 and loops 1, the indices go 1, 2, 1, 0. The length
        // then resets, the indices go 1, 2, 1, 0 again, and Done is set.
        if (this.frameDelaytimer >= this.FrameDelay)
        {
            if (this.CurrentAnimationIndex == this.Animation.Length - 1)
            {
                this.Reverse = true;

                this.CurrentAnimationIndex--;
            }
            else if (this.CurrentAnimationIndex == 0)
            {
                this.Reverse = false;

                this.CurrentAnimationIndex++;
            }
            else if (this.Reverse)
            {
                this.CurrentAnimationIndex--;
            }
            else if (!this.Reverse)
            {
                this.CurrentAnimationIndex++;
            }

            this.AnimationLength--;

            this.CurrentFrame = this.Animation[this.CurrentAnimationIndex];

            if (this.AnimationLength == 0 && this.AnimationLoops == 0)
            {
                this.Done = true;
            }
            else if (this.AnimationLength == 0 && this.AnimationLoops > 0)
            {
                this.AnimationLength = this.startLength;
                this.AnimationLoops--;
            }

            this.frameDelaytimer = 0;
        }
        else
        {
            this.frameDelaytimer += Time.deltaTime;
        }
    }
}
