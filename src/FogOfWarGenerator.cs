/*
 * Builds a fog-of-war texture for an orthographic projector and refreshes it every frame from
 * player 0's units, its fully constructed buildings and any registered FogOfWarLight objects. On
 * every 20th LateUpdate, SetColorsToFog rebuilds a target visibility per texel in setColors. Every
 * frame it eases setLerpColors toward those targets and writes the blended Hidden-to-Visible color
 * into shadow. Start must allocate the arrays and the texture before any of this works. A separate
 * coroutine shows or hides the listed objects depending on whether a unit or building is in range
 * of them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
 
public class FogOfWarGenerator : MonoBehaviour
{
	/// <summary>
	/// Set in Awake, and FogOfWarLight.Start registers lights through it, so this object must have
	/// awoken before any light starts.
	/// </summary>
	public static FogOfWarGenerator Instance;
	public Projector projector;
	public Material projectorMaterial;
 
    /*! The resolution of shadow texture.
    * Texture size is textureSize X textureSize
    */
	public int textureSize=128;
	/// <summary>
	/// World x and z in [0, worldSize*2) map onto texels [0, textureSize). For example, with both
	/// values at 128, x=64 gives centerX (int)(128*64/256)=32.
	/// </summary>
	public int worldSize=128;
 
    /*! The default color of the texture before anything has been drawn to it.
    */

	public Color Hidden=new Color(0.4f,0.4f,0.4f);
	public Color Visible=new Color(1f,1f,1f);
 
	public Texture2D shadow;
	Material shadowMaterial;
 
	public GameObject[] transparentOrFlareGameObjects;

	public List<FogOfWarLight> lights=new List<FogOfWarLight>();

	public bool fogOfWarDisabled;
	public bool forceEnabled;
	public bool showAllUnits;
	public bool manualDisable;

	[HideInInspector]
	public float[] setColors;
	[HideInInspector]
	public float[] setLerpColors;

	private int updateShadow;

	void Awake()
	{
		Instance=this;
	}

	void Start()
	{
		if(projector==null)
		{
			projector=GetComponent<Projector>();
		}
		if(projector==null){ // Dummy Check 
			return;
		}

		Color[]		colors=new Color[textureSize*textureSize];
		setColors		=new float[textureSize*textureSize];
		setLerpColors	=new float[textureSize*textureSize];
		for(int a=0;a<setLerpColors.Length;a++)
		{
			setLerpColors[a]=0;
			colors[a]=Hidden;
		}
		shadow				=new Texture2D(textureSize,textureSize);
		shadow.SetPixels(colors);
		shadow.name			="Shadow";
		shadow.filterMode	=FilterMode.Bilinear;
		shadow.Apply();
 
		shadowMaterial=new Material(projectorMaterial);
        shadowMaterial.name ="Shadow Material";
 
		shadowMaterial.SetTexture("_ShadowTex",shadow);		
		projector.material=shadowMaterial;
		projector.orthographicSize=worldSize;
		projector.orthographic=true;

		StartCoroutine(CheckForFogOfWar());
	}
 
	void LateUpdate()
	{
		if(projector==null)
		{
			return;
		}
 
		bool	cutSceneIsPlaying	=GameData.CutSceneIsPlaying();

		if(!cutSceneIsPlaying)
		{
			forceEnabled=false;
		}

		if(!manualDisable)
		{
			// Unless manualDisable is set, fog is off during a cutscene unless forceEnabled is
			// set. forceEnabled is cleared whenever no cutscene is playing, so it lasts only for
			// the current cutscene.
			fogOfWarDisabled=forceEnabled?false:cutSceneIsPlaying;
			showAllUnits=fogOfWarDisabled;
		}
		if(projector.enabled==fogOfWarDisabled)
		{
			projector.enabled=!fogOfWarDisabled;
		}

		SetColorsToFog();
		shadow.Apply();
		// The counter is reset before it can overflow, and it drives the every-20-frames rebuild.
		updateShadow++;
		if(updateShadow==int.MaxValue-1)
		{
			updateShadow=0;
		}
	}

	private void SetColorsToFog()
	{
		// Targets are rebuilt only on every 20th frame; between rebuilds the easing below keeps
		// moving toward the last targets.
		if(updateShadow%20==0)
		{
			for(int a=0;a<setColors.Length;a++)
			{
				setColors[a]=0;
			}

			List<Unit>	players1Units=GameData.players[0].GetUnitsInReference();
			for(int a=0;a<players1Units.Count;a++)
			{
				Unit unit=players1Units[a];
				if(unit.UnitType!=UnitTypes.Salvage_unit)
				{
					// fogSize is a diameter in texels. Under the worldSize*2 position mapping, the
					// circle's radius equals fogOfWarSize in world units: fogOfWarSize 20 at
					// 128/128 gives fogSize 20 and a half size of 10 texels, which is 20 world
					// units.
					float	fogSize			=unit.fogOfWarSize*((float)textureSize/worldSize);
					float	fogHalfSize		=fogSize/2f;
					float   fogSquared	=fogHalfSize * fogHalfSize;
					int centerX	=(int)(textureSize*(unit.Body.position.x/(worldSize*2)));
					int centerY	=(int)(textureSize*(unit.Body.position.z/(worldSize*2)));
					int forStartX	=(int)(centerX-fogHalfSize);
					int forStartY	=(int)(centerY-fogHalfSize);

					for (int y=forStartY;y<forStartY+fogSize;y++)
					{
						if(y<0||y>textureSize-1)
						{
							continue;
						}
						for (int x=forStartX;x<forStartX+fogSize;x++)
						{
							if(x<0||x>textureSize-1)
							{
								continue;
							}
							float valueX	=x-centerX;
							float valueY	=y-centerY;
							float dist		=valueX*valueX+valueY*valueY;
							if(dist<=fogSquared)
							{
								float	transparencyModification=fogHalfSize-Mathf.Sqrt(dist);
								// Inside the circle the contribution falls linearly from 4 at the
								// centre to 0 at the edge, and is 2 at half the radius.
								float	transparency=4*transparencyModification/fogHalfSize;// When half range


								setColors[y*textureSize+x]+=transparency;
							}
						}
					}
				}
			}

			List<Building> players1Buildings=GameData.players[0].GetBuildingsInReference();
			for(int a=0;a<players1Buildings.Count;a++)
			{
				Building building=players1Buildings[a];
				if(building.FullyConstructed)
				{
					float	fogSize			=building.fogOfWarSize*((float)textureSize/worldSize);
					float	fogHalfSize		=fogSize/2f;
					float   fogSquared		=fogHalfSize * fogHalfSize;
					int centerX	=(int)(textureSize*(building.transform.position.x/(worldSize*2)));
					int centerY	=(int)(textureSize*(building.transform.position.z/(worldSize*2)));
					int forStartX	=(int)(centerX-fogHalfSize);
					int forStartY	=(int)(centerY-fogHalfSize);
					
					for (int y=forStartY;y<forStartY+fogSize;y++)
					{
						if(y<0||y>textureSize-1)
						{
							continue;
						}
						for (int x=forStartX;x<forStartX+fogSize;x++)
						{
							if(x<0||x>textureSize-1)
							{
								continue;
							}
							float valueX	=x-centerX;
							float valueY	=y-centerY;
							float dist		=valueX*valueX+valueY*valueY;
							if(dist<=fogSquared)
							{
								float	transparencyModification=fogHalfSize-Mathf.Sqrt(dist);
								// Buildings weigh half as much as units: 2 at the centre and 1 at
								// half the radius.
								float	transparency=2*transparencyModification/fogHalfSize;// When half range
																														
								
								setColors[y*textureSize+x]+=transparency;
							}
						}
					}
				}
			}

			for(int a=0;a<lights.Count;a++)
			{
				FogOfWarLight light	=lights[a];
				if(light==null)
				{
					// Null lights are removed in place, and a-- keeps the next element from being
					// skipped.
					lights.RemoveAt(a);
					a--;
					continue;
				}

				// Inactive lights stay registered but add nothing.
				if(!light.gameObject.activeInHierarchy)
				{
					continue;
				}

				float	fogSize			=light.fogOfWarSize*((float)textureSize/worldSize);
				float	fogHalfSize		=fogSize/2f;
				float   fogSquared		=fogHalfSize * fogHalfSize;
				int centerX	=(int)(textureSize*(light.body.position.x/(worldSize*2)));
				int centerY	=(int)(textureSize*(light.body.position.z/(worldSize*2)));
				int forStartX	=(int)(centerX-fogHalfSize);
				int forStartY	=(int)(centerY-fogHalfSize);
					
				for (int y=forStartY;y<forStartY+fogSize;y++)
				{
					if(y<0||y>textureSize-1)
					{
						continue;
					}
					for (int x=forStartX;x<forStartX+fogSize;x++)
					{
						if(x<0||x>textureSize-1)
						{
							continue;
						}
						float valueX	=x-centerX;
						float valueY	=y-centerY;
						float dist		=valueX*valueX+valueY*valueY;
						if(dist<=fogSquared)
						{
							float	transparencyModification=fogHalfSize-Mathf.Sqrt(dist);
							float	transparency=4*transparencyModification/fogHalfSize;// When half range
																													
							setColors[y*textureSize+x]+=transparency;
						}
					}
				}
			}
		}

		//This part is for visual progress
		for(int i=0;i<setColors.Length;i++)
		{
			float color=setLerpColors[i];
			float maxColor=setColors[i];

			// Texels whose current and target values sum to under 0.1 skip the pixel write.
			if(color+maxColor<0.1f)
			{
				//Still hidden, no visual update needed.
				continue;
			}

			// When both the current and the target value are below 0.4, the texel is left as it
			// is, so it keeps the last color written to it.
			if(color<0.4f && maxColor<0.4f)
			{
				continue;
			}

			// Each frame closes 4 percent of the gap: moving from 0 toward a target of 1 gives
			// 0.04, then 0.0784.
			float	lerpIntoColor=Mathf.Lerp(color,maxColor,0.04f);
			setLerpColors[i]=lerpIntoColor;

			// Texel coordinates come from the row-major index; i=300 with textureSize 128 gives
			// row 2, column 44.
			int row	=i/textureSize;
			int column	=i-(row*textureSize);
			shadow.SetPixel(column,row,Color.Lerp(Hidden,Visible,lerpIntoColor));
		}
	}

	public IEnumerator CheckForFogOfWar()
	{
		while(true)
		{
			// The coroutine ends when no objects are listed, and filling the array later does not
			// restart it.
			if(transparentOrFlareGameObjects==null||transparentOrFlareGameObjects.Length==0)
			{
				yield break;
			}

			for(int i=0;i<transparentOrFlareGameObjects.Length;i++)
			{
				GameObject objectToCheck=transparentOrFlareGameObjects[i];
				if(objectToCheck==null)
				{
					continue;
				}

				// While showAllUnits is set, every listed object is activated and skips the range
				// check.
				if(showAllUnits)
				{
					if(!objectToCheck.activeInHierarchy){
						objectToCheck.SetActive(true);
					}
					continue;
				}

				Vector3	worldPosition=objectToCheck.transform.position;
                bool revealed=false;
				List<Unit> players1Units=GameData.players[0].GetUnitsInReference();
				for(int x=0;x<players1Units.Count;x++)
				{
					Unit unit=players1Units[x];
					if(unit.UnitType!=UnitTypes.Salvage_unit)
					{
						float	valueX	=unit.Position.x-worldPosition.x;
						float	valueY	=unit.Position.z-worldPosition.z;
						float	dist	=valueX*valueX+valueY*valueY;
						// Squared distances on the x-z plane are compared, with the squared range
						// enlarged by 10 percent. fogOfWarSize 10 gives a limit of 110, so a unit
						// 10.4 units away (108.16) reveals the object.
						float	fogSize	=unit.fogOfWarSize * unit.fogOfWarSize;
						fogSize*=1.1f;
						if(dist<=fogSize)
						{
							revealed=true;
							break;
						}
					}
				}

				if(!revealed)
				{
					List<Building>	players1Buildings=GameData.players[0].GetBuildingsInReference();
					for(int x=0;x<players1Buildings.Count;x++)
					{
						Building building=players1Buildings[x];
						if(building.FullyConstructed)
						{
							float	valueX	=building.transform.position.x-worldPosition.x;
							float	valueY	=building.transform.position.z-worldPosition.z;
							float	dist	=valueX*valueX+valueY*valueY;
							float	fogSize	=building.fogOfWarSize * building.fogOfWarSize;
							fogSize*=1.1f;
							if(dist<=fogSize)
							{
								revealed=true;
								break;
							}
						}
					}
				}

				if(!revealed)
				{
					if(objectToCheck.activeInHierarchy)
						objectToCheck.SetActive(false);
				}
				else
				{
					if(!objectToCheck.activeInHierarchy)
						objectToCheck.SetActive(true);
				}
				
				// The wait comes after each range-checked object, so one pass over n such objects
				// takes about (n+1)*0.05 s.
				yield return new WaitForSeconds(0.05f);
			}
			yield return new WaitForSeconds(0.05f);
		}
	}
}
