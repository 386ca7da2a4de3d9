/*
 * Animates the "_EmissionColor" of the target object's renderer material toward endColor scaled by
 * endIntensity, or snaps it when isInstant is set. The material is fetched lazily on first use,
 * from a MeshRenderer or else a SkinnedMeshRenderer, and cached in mat for later calls.
 */
using System.Collections;
using UnityEngine;

public class KFEmitterChanger : CutsceneKeyframe
{
    [SerializeField]
    private GameObject targetObject;
    [SerializeField]
    [Range(0.1f, 10f)]
    private float time = 0.5f;
    [SerializeField]
    private Color endColor = Color.white;
    [SerializeField]
    private float endIntensity = 1;
    [SerializeField]
    private bool isInstant = false;

    private Color startColor = Color.white;
    private Material mat;

    private float currentTimer;

    public override IEnumerator Do(CutsceneKeyframe parentKeyframe)
    {
        
        if (mat == null)
        {
            GetMaterial();
        }

        if (!isInstant)
        {
            IsPlaying = true;

            // The start color is sampled once, so every frame blends from a fixed origin instead
            // of from the already-changed value.
            startColor = mat.GetColor("_EmissionColor");
            
            do
            {
                currentTimer += Time.deltaTime;
                // The blend factor is currentTimer / time clamped to 0..1; with time 0.5 and a
                // 0.02 s frame, the first step moves 4% of the way from the start color.
                mat.SetColor("_EmissionColor", Color.Lerp(startColor, endColor * endIntensity, Mathf.Clamp01(currentTimer / time)));

                yield return null;
            } while (currentTimer < time);

            IsPlaying = false;
        }
        else
        {
            ApplyEffects();
        }
    }

    public override void ApplyEffects()
    {
        if (mat == null)
        {
            GetMaterial();
        }

        mat.SetColor("_EmissionColor", endColor);    
    }

    void GetMaterial()
    {
        MeshRenderer meshRenderer = targetObject.GetComponent<MeshRenderer>();
        if (meshRenderer != null)
        {
            mat = meshRenderer.material;
        }

        if (mat == null)
        {
            mat = targetObject.GetComponent<SkinnedMeshRenderer>().material;
        }
    }
}
