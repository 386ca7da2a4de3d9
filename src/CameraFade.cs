/*
 * Fades the view by keeping this mesh just in front of fadeCamera every frame and animating its
 * material's alpha in a coroutine. Fadeout and Fadein both start DoFade, which drops a request
 * while another fade is running. During a fadeout the camera's FlareLayer is switched off, and
 * during a fadein it is switched back on; InstantFade jumps straight to the end state.
 */
using UnityEngine;
using System.Collections;

// This script is for use with a MeshRenderer with a transparent shader
public class CameraFade:MonoBehaviour
{
    Material			fadeMaterial;
	Renderer	renderer;
	
	[SerializeField] Camera	fadeCamera;
	
	Behaviour		flareLayer;
	
	void Awake()
	{
		renderer=GetComponent<MeshRenderer>();
		// renderer.material gives this renderer its own material instance, so alpha changes affect
		// only this mesh.
		fadeMaterial=renderer.material;
		flareLayer=(Behaviour)fadeCamera.GetComponent("FlareLayer");
		SetAlpha(0);
		renderer.enabled=false;
	}
	
	void LateUpdate()
	{
		transform.rotation	=fadeCamera.transform.rotation;
		// Placing the mesh 0.2 units past the near clip plane keeps it from being clipped while it
		// covers the view.
		transform.position	=fadeCamera.transform.position+fadeCamera.transform.forward*(fadeCamera.nearClipPlane+0.2f);
	}
	
	public void Fadeout(float time)
	{
		StartCoroutine(DoFade(true,time));
	}
	public void Fadein(float time)
	{
		StartCoroutine(DoFade(false,time));
	}
	
	public	bool	IsFading{get;private set;}

	IEnumerator DoFade(bool fadeout,float wholeTime)
	{
		// A second request while IsFading is true is dropped, not queued.
		if(IsFading)
		{
			yield break;
		}
		IsFading=true;

		FadingStart(fadeout);

		float	startTime=Time.time;
		float	endTime=startTime+wholeTime;
		while(Time.time<endTime)
		{
			// f is the elapsed fraction: with wholeTime 2 and 0.5 s elapsed, f is 0.25.
			float	f=(Time.time-startTime)/wholeTime;
			if(fadeout)
			{
				SetAlpha(f);	// From 0 to 1
			}
			else
			{
				SetAlpha(1-f);	// From 1 to 0
			}
			if(flareLayer!=null)
			{
				// Flares are toggled only once the fade is past 40 percent.
				if(f>0.4f&&fadeout&&flareLayer.enabled)
				{
					flareLayer.enabled=false;
				}
				else if(f>0.4f&&!fadeout&&!flareLayer.enabled)
				{
					flareLayer.enabled=true;
				}
			}
			yield return null;
		}

		// The loop can exit before f reaches 1, so FadingEnd sets the exact final alpha and
		// visibility.
		FadingEnd(fadeout);
	
		IsFading=false;
	}

	void FadingStart(bool fadeout)
	{
		if(fadeout)
		{
			SetAlpha(0);
		}
		else
		{
			SetAlpha(1);
		}
		renderer.enabled=true;
	}
	void FadingEnd(bool fadeout)
	{
		if(fadeout)
		{
			SetAlpha(1);
			renderer.enabled=true;
		}
		else
		{
			SetAlpha(0);
			renderer.enabled=false;
		}
	}
	
	public void InstantFade(bool fadeout)
	{
		FadingEnd(fadeout);
		if(flareLayer==null)
		{
			return;
		}
        if(fadeout&&flareLayer.enabled)
		{
			flareLayer.enabled=false;
		}
		else if(!fadeout&&!flareLayer.enabled)
		{
			flareLayer.enabled=true;
		}
	}
	
	void SetAlpha(float alphaValue)
	{
		Color	color=fadeMaterial.color;
		color.a=alphaValue;
		fadeMaterial.color=color;
	}
}
