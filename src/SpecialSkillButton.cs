/*
 * Pulses a UI glow by setting its blur to sin(1.5t), one cycle about every 4.2 seconds, and
 * triggers the special skill only while it is available.
 */
using Coffee.UIExtensions;
using UnityEngine;

public class SpecialSkillButton : MonoBehaviour
{
    public UIEffect GlowEffect;

    void Update()
    {
        GlowEffect.blurFactor = Mathf.Sin(Time.time * 1.5f);
    }

    public void UseSpecialSkill()
    {
        if (UnitSkillsGUI.instance.specialAvail)
        {
            UnitSkillsGUI.instance.Special();
        }
    }
}
