/*
 * Changes the emission colour of the target object's renderer material, either at once or by
 * fading over a set time in a coroutine started on each firing. The material is fetched lazily
 * from a MeshRenderer, falling back to a SkinnedMeshRenderer, and the emission keyword is enabled
 * so the colour shows.
 */
using UnityEngine;
using System.Collections;

public class ChangeEmissionEvent : EventBase
{
    [SerializeField]
    private GameObject targetObject;

    [SerializeField, Range(0.1f, 10f)]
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

    public override void FireEvent()
    {
        StartCoroutine(DoChange());
    }

    public IEnumerator DoChange()
    {
        if (mat == null)
        {
            GetMaterial();
        }

        if (!isInstant)
        {
            startColor = mat.GetColor("_EmissionColor");
            do
            {
                currentTimer += Time.deltaTime;
                // Example: with time 0.5 and 0.1 second frames, the blend factor goes 0.2, 0.4 and
                // so on; clamping keeps it at most 1 on the last frame.
                mat.SetColor("_EmissionColor", Color.Lerp(startColor, endColor * endIntensity, Mathf.Clamp01(currentTimer / time)));
                yield return null;
            } while (currentTimer < time);
        }
        else
        {
            ApplyEffects();
        }

    }

    public void ApplyEffects()
    {
        if (mat == null)
        {
            GetMaterial();
        }

        mat.SetColor("_EmissionColor", endColor);
    }

    private void GetMaterial()
    {
        var meshRenderer = targetObject.GetComponent<MeshRenderer>();

        if (meshRenderer != null)
        {
            // Reading .material gives this renderer its own material instance, so other objects
            // sharing the asset keep their colour.
            mat = meshRenderer.material;
        }

        if (mat == null)
        {
            mat = targetObject.GetComponent<SkinnedMeshRenderer>().material;
        }

        mat.EnableKeyword("_EMISSION");
    }
}
