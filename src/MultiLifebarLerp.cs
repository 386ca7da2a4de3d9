/*
 * Drives a two-layer fill bar. Setting FillAmount records which way the value moved, and Update
 * snaps one layer to the new value while the other eases after it, leaving a trail that shows the
 * recent gain or loss. LateUpdate snaps both layers whenever the HUD reports a selection change.
 * The reset methods restore the colours captured in Awake.
 */
using UnityEngine;
using UnityEngine.UI;

public class MultiLifebarLerp : MonoBehaviour
{
    private float fillAmount;
    private float fillDelta;

    public Image BackgroundBar;
    public Image Foregroundbar;
    public float Speed = 2.0f;

    private Color BackgroundColor = Color.white;
    private Color ForegroundColor = Color.white;

    public float FillAmount
    {
        get
        {
            return fillAmount;
        }
        set
        {
            if (fillAmount != value)
            {
                // Only a real change updates fillDelta, and it keeps its sign afterwards, so
                // Update keeps easing until the lagging layer reaches the value.
                fillDelta = value - fillAmount;
            }
            fillAmount = value;
        }
    }

    private void Awake()
    {
        BackgroundColor = BackgroundBar.color;
        ForegroundColor = Foregroundbar.color;
    }

    void Update()
    {
        if (fillDelta > 0)
        {
            BackgroundBar.fillAmount = fillAmount;
            // Lerp closes a fraction Speed * deltaTime of the remaining gap each frame; with Speed
            // 2 at 60 fps that is about 3.3% per frame.
            Foregroundbar.fillAmount = Mathf.Lerp(Foregroundbar.fillAmount, BackgroundBar.fillAmount, Speed * Time.deltaTime);
        }
        if (fillDelta < 0)
        {
            Foregroundbar.fillAmount = fillAmount;
            BackgroundBar.fillAmount = Mathf.Lerp(BackgroundBar.fillAmount, Foregroundbar.fillAmount, Speed * Time.deltaTime);
        }
    }

    private void LateUpdate()
    {
        if (HUDManager.Instance.SelectionChanged)
        {
            Refresh();
        }
    }

    public void Refresh()
    {
        BackgroundBar.fillAmount = fillAmount;
        Foregroundbar.fillAmount = fillAmount;
    }

    public void SetBackgroundColor(Color color)
    {
        BackgroundBar.color = color;
    }
    public void SetForegroundColor(Color color)
    {
        Foregroundbar.color = color;
    }
    public void ResetBackgroundColor()
    {
        SetBackgroundColor(BackgroundColor);
    }
    public void ResetForegroundColor()
    {
        SetForegroundColor(ForegroundColor);
    }
    public void ResetColors()
    {
        SetBackgroundColor(BackgroundColor);
        SetForegroundColor(ForegroundColor);
    }
}
