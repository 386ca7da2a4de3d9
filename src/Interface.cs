/*
 * Lays out a sprite-atlas user interface in front of a UI camera and keeps it matched to the
 * screen. Initialize measures the camera's world-space screen rectangle and recomputes atlas
 * sprite coordinates when it changes. While not yet initialized, it rebuilds one InterfaceRenderer
 * per atlas plus any additional renderers, then resets each InterfaceObject and links it to a
 * renderer by atlas name. ForceUpdate then walks the objects, places group copies in a grid,
 * updates button colliders and asks each renderer to draw; a failed draw clears initialized so the
 * next Initialize rebuilds. In play mode LateUpdate runs both each frame, and once initialized
 * Initialize returns early while the screen is unchanged.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// RequireComponent makes Unity add an InterfaceStarter when this component is added; Initialize
/// still adds one if it is missing.
/// </summary>
[RequireComponent(typeof(InterfaceStarter))]
public class Interface : MonoBehaviour
{

	// the camera that renders the interface, by default it will just search for any camera with a tag "UICamera"
	public Camera uiCamera;

	/// <summary>
	/// Can hold objects flagged partOfGroup; positions in this list are the indices stored in each
	/// object's childs list.
	/// </summary>
	[SerializeField]
	public List<InterfaceObject> interfaceObjects = new List<InterfaceObject>();

	/// <summary>
	/// Set when the screen size changes after an earlier nonzero size; it forces sprite
	/// coordinates, text and colliders to be recomputed, and ForceUpdate clears it at its end.
	/// </summary>
	[NonSerialized]
	public bool repositionInterface = false;

	
	[SerializeField]
	public List<InterfaceRenderer>				renderers				= new List<InterfaceRenderer>();
	[SerializeField]
	public List<InterfaceObject> buttons = new List<InterfaceObject>();

	/// <summary>
	/// Rebuilt by Initialize from objects not in a group; empty names are left out and for
	/// duplicate names the first object in the list wins.
	/// </summary>
	public Dictionary<string, InterfaceObject>	interfaceObjectsByName			= new Dictionary<string, InterfaceObject>();
	/// <summary>
	/// Keys are atlas names for the per-atlas renderers, and atlas name plus list index for
	/// additional renderers.
	/// </summary>
	public Dictionary<string, InterfaceRenderer> interfaceRenderersByName		= new Dictionary<string, InterfaceRenderer>();
	[SerializeField]
	public List<InterfaceAdditionalRenderer>	additionalRenderers				= new List<InterfaceAdditionalRenderer>();

	// Nicer version of getting the names of everything-user interface parts that are being used
	[SerializeField]
	public List<string> uiPartNames = new List<string>();

	[NonSerialized]
	public bool initialized = false;

	/// <summary>
	/// Guards the one-time check that an InterfaceStarter is attached.
	/// </summary>
	[NonSerialized]
	public bool initializer = false;

	[NonSerialized]
	public float rerender;

	// Optional template object used for the renderers instead of an empty game object
	[SerializeField]
	public GameObject interfaceRendererGameObject;

	public float rayTime;

	// The list of all the atlas textures being used
	[SerializeField]
	public List<Atlas> atlas = new List<Atlas>();

	// Stored values of screen sizes and everything related
	// Keep track of how big the screen is to readjust the input button collider and everything.
	[SerializeField]
	public Vector2 screenSize = Vector2.zero;
	/// <summary>
	/// Ratio of the previous screen size to the new one, e.g. 10x6 becoming 20x12 gives 0.5x0.5;
	/// set to zero after the first measurement.
	/// </summary>
	[SerializeField]
	public  Vector2 screenScale = Vector2.one;
	[SerializeField]
	public  Vector2 screenStartPosition = Vector2.zero;
	[SerializeField]
	public  Vector2 screenEndPosition = Vector2.zero;
	/// <summary>
	/// World-space extent of screen pixel (1,1) from the shifted start position, computed in
	/// Initialize.
	/// </summary>
	[SerializeField]
	public  Vector2 pixel = Vector2.zero;

	/// <summary>
	/// Initialize this instance.
	/// ALL THE WORK IS BEING DONE HERE! 
	/// DO NOT CHANGE UNLESS YOU HAVE A GOOD REASON TO
	/// </summary>
	public void Initialize()
	{
		// In play mode this runs every frame through LateUpdate; past the screen check it either
		// refreshes text on an initialized interface and returns, or does the full rebuild of
		// renderers and objects.
		if (uiCamera == null)
		{
			uiCamera = GameObject.FindGameObjectWithTag("UICamera").GetComponent<Camera>();
		}
		if (uiCamera == null)
		{
			Debug.LogError("There is no UI Camera present, please add one or make sure thecamera has a tag \"UICamera\"");
			return;
		}

		// Check if there is a InterfaceStarter component, if not add it in.
		// This is used to update the in editor preview of the interface.
		if(!initializer)
		{
			initializer = true;
			if(GetComponent<InterfaceStarter>() == null)
			{
				gameObject.AddComponent<InterfaceStarter>();
			}
		}

		// Get the point all the right sides of the interface should be located at
		Vector2 size = Vector2.zero;
		// World-space corners of the camera view: screen pixel (0,0) is the bottom-left and
		// (pixelWidth, pixelHeight) the top-right.
		Vector2 newStartPosition = uiCamera.ScreenToWorldPoint(new Vector3(0,0,0));
		Vector2 newEndPosition = uiCamera.ScreenToWorldPoint(new Vector3(uiCamera.pixelWidth, uiCamera.pixelHeight,0));


		// If the scree nsize changed, then change the size of the interface and the colliders
		// Check if there is any changes in size
		if((newStartPosition - screenStartPosition).sqrMagnitude < 0.001f)
		{
			if((newEndPosition - screenEndPosition).sqrMagnitude < 0.001f)
			{
				if(initialized && Application.isPlaying)
				{
					return;
				}
			}
		}
		screenStartPosition = newStartPosition;
		screenEndPosition = newEndPosition;

		pixel = uiCamera.ScreenToWorldPoint(new Vector3(1,0,0));
		// Moves the start left by one pixel's world width, the distance between screen x 0 and x
		// 1.
		screenStartPosition -= new Vector2(Vector2.Distance(pixel, screenStartPosition),0);

		pixel = uiCamera.ScreenToWorldPoint(new Vector3(1,1,0));
		// Measured from the shifted start, so x spans the width of two screen pixels and y the
		// height of one.
		pixel = new Vector2(Mathf.Abs(pixel.x - screenStartPosition.x), Mathf.Abs(pixel.y - screenStartPosition.y));
		
		// Width and height of the view in world units from the shifted start to the end corner, so
		// the width includes the extra pixel.
		size = new Vector2(Vector2.Distance(new Vector2(screenStartPosition.x, 0), new Vector2(screenEndPosition.x, 0)), Vector2.Distance(new Vector2(0, screenStartPosition.y), new Vector2(0, screenEndPosition.y)));


		// Calculate the new screen size
		if((screenSize - size).magnitude > 0.01f || screenScale != Vector2.one)
		{
			if(screenSize != Vector2.zero)
			{
				repositionInterface = true;
			}
			screenScale = new Vector2(screenSize.x / size.x, screenSize.y / size.y);
			if(screenSize == Vector2.zero)
			{
				screenScale = Vector2.zero;	
			}
			screenSize = size;
		}

		// Adjust the UI Root script to adjust to any changes in screen sizes
		// Set the interfaces origin point to the point all the right sides of the interface should be located at
		if(!initialized || repositionInterface == true)
		{
			transform.position = new Vector3(screenStartPosition.x, screenStartPosition.y, transform.position.z);
		}

		Vector3 offset = screenStartPosition;
		bool checkLetters = false;

		// loop through all the atlases
		for (int a = 0; a < atlas.Count; a++)
		{

			Atlas tempAtlas = atlas[a];
			checkLetters = false;
			// letters maps a sprite id to that sprite's index in the atlas; it is filled only on
			// the pass that creates the table, so ids must lie in 0 to 255.
			if(tempAtlas.letters == null)
			{
				tempAtlas.letters = new int[256];
				tempAtlas.letterHeight = 0;
				checkLetters = true;
			}

			// A resize recomputes every sprite below, so the tallest letter height is measured
			// again from zero.
			if (repositionInterface == true)
			{
				tempAtlas.letterHeight = 0;
			}


			// Loop through the textures sprites
			for (int s = 0; s < tempAtlas.sprites.Count; s++)
			{
				AtlasSprite sprite = tempAtlas.sprites[s];

				// Sprite coordinates are recomputed only after a resize or when a sprite has none
				// yet; letterHeight becomes the largest h among the recomputed font sprites.
				if (repositionInterface == true || sprite.spriteInfo == null)
				{
					sprite.CalculateUnityCoordinates(ref uiCamera, ref offset, tempAtlas.width, tempAtlas.height, 1);

					if (tempAtlas.type == AtlasType.FontAtlas)
					{
						if (sprite.h > tempAtlas.letterHeight)
						{
							tempAtlas.letterHeight = sprite.h;
						}
					}

					if (tempAtlas.type == AtlasType.FontAtlas)
					{
						if (checkLetters == true)
						{
							tempAtlas.letters[sprite.id] = s;
						}
					}
				}
			}	
			if(tempAtlas.type == AtlasType.FontAtlas)
			{
				// Converts the tallest letter's height from pixels to world units by measuring
				// from screen y 0 to y letterHeight.
				Vector3 p = uiCamera.ScreenToWorldPoint(new Vector3(0, tempAtlas.letterHeight, 0));
				tempAtlas.rowHeight = Vector2.Distance(new Vector2(0, screenStartPosition.y),new Vector2(0, p.y));
			}
		}

		// An initialized interface stops here: after a resize, text objects, including those in
		// the group template and its copies, are redrawn and recalculated, and in the editor
		// ForceUpdate runs.
		if(initialized)
		{
			if(repositionInterface == true)
			{
				foreach(InterfaceObject iObject in interfaceObjects)
				{
					if(iObject.Type == InterfaceType.Text)
					{
						iObject.ReDraw(false);
						iObject.forceTextCalculation = true;
					}
					else if(iObject.Type == InterfaceType.Group)
					{
						// The template and its copies, which are the ones drawn.
						List<InterfaceGroup> textGroups = new List<InterfaceGroup>(iObject.groups);
						textGroups.Insert(0, iObject.group);
						foreach(InterfaceGroup textGroup in textGroups)
						{
							if(textGroup == null)
								continue;
							foreach(InterfaceObject groupObject in textGroup.interfaceObjects)
							{
								if(groupObject.Type == InterfaceType.Text)
								{
									groupObject.ReDraw(false);
									groupObject.forceTextCalculation = true;
								}
							}
						}
					}
				}
			}
			if (Application.isEditor)
			{
				ForceUpdate();
			}
			return;
		}
		if(Application.isPlaying)
		{
			rerender = 0;
		}

		// Check if the renderers actually exists
		bool resetInterface = !initialized;

		// In the editor a renderer that was destroyed or has no mesh forces the rebuild.
		if (Application.isEditor)
		{
			foreach (InterfaceRenderer renderer in renderers)
			{
				if (renderer == null || renderer.mesh == null)
				{
					resetInterface = true;
				}
			}
		}


		if(repositionInterface == true)
		{
			resetInterface = true;
		}

		// Setup the Mesh renderers used
		if(Application.isPlaying|| resetInterface ||(renderers.Count == 0) || (interfaceRenderersByName.Count == 0) || (renderers.Count != atlas.Count))
		{
			for(int r = 0; r < renderers.Count; r++)
			{
				if(renderers[r] && renderers[r].gameObject)
				{
					if(Application.isPlaying)
					{
						Destroy(renderers[r].gameObject);
					}
					else
					{
						DestroyImmediate(renderers[r].gameObject);
					}
				}
			}

			renderers.Clear();
			
			// Also removes InterfaceRenderer objects under this transform that the list did not
			// hold.
			InterfaceRenderer[] objs = transform.GetComponentsInChildren<InterfaceRenderer>();
			for(int o = 0; o < objs.Length; o++)
			{
				if(Application.isPlaying)
				{
					Destroy(objs[o].gameObject);
				}
				else
				{
					DestroyImmediate(objs[o].gameObject);
				}
			}
			interfaceRenderersByName.Clear();
			
			// One renderer per atlas, registered under the atlas name; Dictionary.Add throws if
			// two atlases share a name.
			for (int a = 0; a < atlas.Count; a++)
			{
				GameObject obj = null;
				if(interfaceRendererGameObject == null)
				{
					obj = new GameObject();
				}
				else
				{
					obj = Instantiate<GameObject>(interfaceRendererGameObject, transform.position, Quaternion.identity);
				}
				
				obj.transform.position = transform.position;
				obj.transform.parent = transform;
				obj.layer = gameObject.layer;
				obj.name = AtlasReader.GetFileNameWithoutType(atlas[a].name) + "Renderer";

				InterfaceRenderer intRenderer = null;
				// A template object must already carry an InterfaceRenderer, because GetComponent
				// is used here instead of AddComponent.
				if(interfaceRendererGameObject == null)
				{
					intRenderer = obj.AddComponent<InterfaceRenderer>();
				}
				else
				{
					intRenderer = obj.GetComponent<InterfaceRenderer>();
				}

				intRenderer.mInterface = this;
				intRenderer.atlas = atlas[a];

				renderers.Add(intRenderer);
				interfaceRenderersByName.Add(atlas[a].name, renderers[renderers.Count-1]);

				// Awake is called only after mInterface and atlas are set.
				intRenderer.Awake();
				
			}

			// Additional renderers are made only for atlas names present in atlas; each takes the
			// given material, if any, and its rendering order.
			for(int i = 0; i < additionalRenderers.Count; i++)
			{
				InterfaceAdditionalRenderer ar = additionalRenderers[i];
				if(atlas.Exists(m=>m.name == ar.atlas))
				{
					GameObject obj = null;
					if(interfaceRendererGameObject == null)
					{
						obj = new GameObject();
					}
					else
					{
						obj = Instantiate<GameObject>(interfaceRendererGameObject, transform.position, Quaternion.identity);
					}
					
					obj.transform.position = transform.position;
					obj.transform.parent = transform;
					obj.layer = gameObject.layer;
					obj.name = AtlasReader.GetFileNameWithoutType(ar.atlas) + "Renderer " + i;

					InterfaceRenderer intRenderer = null;
					if(interfaceRendererGameObject == null)
					{
						intRenderer = obj.AddComponent<InterfaceRenderer>();
					}
					else
					{
						intRenderer = obj.GetComponent<InterfaceRenderer>();
					}
					if(ar.material != null)
					{
						intRenderer.defaultShader = false;
						intRenderer.GetComponent<Renderer>().sharedMaterial = ar.material;
					}
					intRenderer.mInterface = this;
					
					intRenderer.renderingOrder = ar.renderingOrder;
					intRenderer.atlas = atlas.Find(m=>m.name == ar.atlas);
					
					renderers.Add(intRenderer);
					// Atlas name plus index i matches the AtlasName + AdditionalRenderer lookup
					// below, e.g. atlas "Hud" at index 1 gives "Hud1".
					interfaceRenderersByName.Add(ar.atlas + i, renderers[renderers.Count-1]);

					intRenderer.Awake();
				}
			}

			// The renderers were replaced, so every object must be linked again.
			resetInterface = true;
			
		}

		// Reset the interface objects
		if(resetInterface == true || interfaceObjectsByName.Count == 0 || Application.isPlaying)
		{
			interfaceObjectsByName.Clear();
			buttons.Clear();
			
			for(int i = 0; i < interfaceObjects.Count; i++)
			{
				InterfaceObject iObject = interfaceObjects[i];


				if(iObject.partOfGroup == false)
				{
					if(iObject.name != "")
					{
						if(!interfaceObjectsByName.ContainsKey(iObject.name))
						{
							interfaceObjectsByName.Add(iObject.name, iObject);
						}
					}
				}
				// reset this interface objects sprites, used when the sprites cant be found
				iObject.Sprite = null;
				iObject.HoverSprite = null;
				iObject.DownSprite = null;
				iObject.cantFindDownSprite = false;
				iObject.cantFindHoverSprite = false;
				iObject.cantFindSprite = false;
				// The current Color is captured as the default.
				iObject.defaultColor = iObject.Color;

				iObject.parentObject = null;
				iObject.reDraw = true;

				iObject.index = -1;

				if(iObject.Type == InterfaceType.Text)
				{
					iObject.forceTextCalculation = true;
				}
				else
				{
					iObject.forceTextCalculation = false;
				}

				// Remove the letter data, this is stored so that the texts wont be calculated constantly
				if(iObject.letters != null && iObject.letters.Count > 0)
				{
					foreach(InterfaceLetter letter in iObject.letters)
					{
						letter.index = -1;
					}
				}
				// remove text indexes
				else if(iObject.indexes != null && iObject.indexes.Count > 0)
				{
					// Indexes are cleared only when there is no cached letter data.
					iObject.indexes.Clear();
				}

				if(iObject.Type == InterfaceType.Group)
				{
					InterfaceGroup iGroup = iObject.group;


					// The group's name lookup is rebuilt from the template members; duplicate
					// names within a group make Add throw.
					iGroup.interfaceObjectsByName.Clear();
					
					foreach(InterfaceObject groupObject in iGroup.interfaceObjects)
					{
						iGroup.interfaceObjectsByName.Add(groupObject.name, groupObject);

						groupObject.Sprite = null;
						groupObject.HoverSprite = null;
						groupObject.DownSprite = null;
						groupObject.cantFindDownSprite = false;
						groupObject.cantFindHoverSprite = false;
						groupObject.cantFindSprite = false;
						groupObject.defaultColor = groupObject.Color;
						groupObject.parentObject = null;
					}
				}
				else if(iObject.Type == InterfaceType.Button)
				{
					// Every Button in interfaceObjects is collected, whether or not it is flagged
					// as part of a group.
					buttons.Add(iObject);
				}

				// if the object is part of a group, it wont have a position in the list - so find the position of its parent
				// Setup the UI object parents and childs
				if(iObject.partOfGroup == false)
				{
					// ResizeByObject is an index into uiPartNames; out-of-range values such as -1
					// leave the object without a resize parent.
					if(iObject.ResizeByObject < uiPartNames.Count && iObject.ResizeByObject >= 0)
					{
						iObject.ResizeByObjectName = uiPartNames[iObject.ResizeByObject];

						if(iObject.Type == InterfaceType.Group)
						{
							for(int o = 0; o < iObject.group.interfaceObjects.Count; o++)
							{
								InterfaceObject obj = iObject.group.interfaceObjects[o];
								// Template members that resize by another group member get their
								// names from the group's uiPartNames in InterfaceGroup.Clone
								// instead.
								if(!obj.ResizeByGroupObject)
								{
									obj.ResizeByObjectName = uiPartNames[obj.ResizeByObject];
								}
							}
						}

						// childs holds indices into interfaceObjects; this object's index i is
						// added to its resize parent once.
						if(iObject.ResizeType == ResizeType.Object)
						{
							InterfaceObject parentObject = interfaceObjects.Find(m=>m.name == iObject.ResizeByObjectName);
							if(parentObject == null)
							{
								continue;
							}
							if(!parentObject.childs.Exists(m=>m == i))
							{
								parentObject.childs.Add(i);
							}
						}
						// removes childs that are no longer a child because of position change.
						for(int c = 0; c< iObject.childs.Count; c++)
						{
							// Drops child indices that are past the list end or whose object no
							// longer resizes by this object's name; c is stepped back so the item
							// that shifted into place is checked.
							if(iObject.childs[c] >= interfaceObjects.Count)
							{
								iObject.childs.RemoveAt(c);
								c--;
								continue;
							}
							if(interfaceObjects[iObject.childs[c]].ResizeByObjectName != iObject.name)
							{
								iObject.childs.RemoveAt(c);
								c--;
								continue;
							}
						}
					}
				}
			}
		}

		// Links each drawable object to a renderer, preferring the one keyed by AtlasName +
		// AdditionalRenderer over the plain atlas renderer; without a match the previous renderer
		// stays.
		if(atlas.Count > 0)
		{
			for (int i = 0; i < interfaceObjects.Count; i++)
			{
				InterfaceObject iObject = interfaceObjects[i];

				if(iObject.Type != InterfaceType.Group && iObject.Type != InterfaceType.None)
				{
					if(iObject.AtlasName != "")
					{
						if(iObject.UseAdditionalRenderer && interfaceRenderersByName.ContainsKey(iObject.AtlasName + iObject.AdditionalRenderer))
						{
							iObject.renderer = interfaceRenderersByName[iObject.AtlasName + iObject.AdditionalRenderer];
						}
						else if(interfaceRenderersByName.ContainsKey(iObject.AtlasName))
						{
							iObject.renderer = interfaceRenderersByName[iObject.AtlasName];
						}
					}
				}
				else if(iObject.Type == InterfaceType.Group)
				{
					// Existing group copies are removed: their GameObjects are gathered, their
					// members destroyed, and the gathered objects destroyed after the loop.
					if(iObject.groups.Count > 0)
					{
						List<GameObject> gObjs = new List<GameObject>();
						for(int g = 0; g < iObject.groups.Count; g++)
						{
							InterfaceGroup group = iObject.groups[g];
							if(group == null)
							{
								iObject.groups.RemoveAt(g);
								g--;
								continue;
							}
							if(group.gameObject)
							{
								gObjs.Add(group.gameObject);
							}
							for(int j = 0; j< group.interfaceObjects.Count; j++)
							{
								InterfaceObject iObj = group.interfaceObjects[j];
								if(iObj.gameObject)
								{
									gObjs.Add(iObj.gameObject);
								}
								// j is stepped back each time, so the loop ends only once the
								// destroy calls have emptied the list.
								iObj.Destroy();
								j--;
							}
						}
						iObject.groups.Clear();
						for(int j = 0; j < gObjs.Count; j++)
						{
							if(gObjs[j] != null)
							{
								if(Application.isPlaying == false && Application.isEditor == true)
								{
									DestroyImmediate(gObjs[j]);
								}
								else
								{
									Destroy(gObjs[j]);
								}
							}
						}
						gObjs.Clear();
					}

					// Copies, amount of them, are recreated only in the editor outside play mode,
					// and their members are linked to renderers like top-level objects.
					if (Application.isPlaying == false && Application.isEditor == true)
					{
						for(int c = 0; c < iObject.group.amount; c++)
						{
							iObject.groups.Add(iObject.group.Clone());
						}

						// Assign all the renderers
						for(int g = 0; g < iObject.groups.Count; g++)
						{
							InterfaceGroup group = iObject.groups[g];
							for( int p = 0; p < group.interfaceObjects.Count; p++)
							{
								InterfaceObject iGObject = group.interfaceObjects[p];
								if(iGObject.Type != InterfaceType.Group && iGObject.Type != InterfaceType.None)
								{
									if(iGObject.AtlasName != "")
									{
										if(iGObject.UseAdditionalRenderer && interfaceRenderersByName.ContainsKey(iGObject.AtlasName + iGObject.AdditionalRenderer))
										{
											iGObject.renderer = interfaceRenderersByName[iGObject.AtlasName + iGObject.AdditionalRenderer];
										}
										else if(interfaceRenderersByName.ContainsKey(iGObject.AtlasName))
										{
											iGObject.renderer = interfaceRenderersByName[iGObject.AtlasName];
										}
									}
								}
							}
						}
					}

					// Template members are linked too, here with no type filter.
					for( int p = 0; p < iObject.group.interfaceObjects.Count; p++)
					{
						InterfaceObject iGObject = iObject.group.interfaceObjects[p];
						if(iGObject.AtlasName != "")
						{
							if(iGObject.UseAdditionalRenderer && interfaceRenderersByName.ContainsKey(iGObject.AtlasName + iGObject.AdditionalRenderer))
							{
								iGObject.renderer = interfaceRenderersByName[iGObject.AtlasName + iGObject.AdditionalRenderer];
							}
							else if(interfaceRenderersByName.ContainsKey(iGObject.AtlasName))
							{
								iGObject.renderer = interfaceRenderersByName[iGObject.AtlasName];
							}
						}
					}
				}
			}
		}
		initialized = true;
		ForceUpdate();
	}

	void Start()
	{
		
	}

	// The interface will forcefully update itself,
	// There arent many alternatives for this method.
	public void LateUpdate()
	{
		// In play mode Initialize runs first each frame, so a resized screen is picked up before
		// drawing.
		if(Application.isPlaying)
		{
			Initialize();
		}
		ForceUpdate();
	}

	public void ForceUpdate()
	{
		// An object is drawn only if ResetSprite and then ReSizeAndRePosition succeed, with its
		// collider updated first; otherwise its drawing is cleared, and a failed ResetSprite also
		// skips its group handling.
		for (int i = 0; i < interfaceObjects.Count; i++)
		{
			InterfaceObject iObject = interfaceObjects[i];

			if(ResetSprite(iObject))
			{
		
				if(ReSizeAndRePosition(iObject))
				{
					ResetCollider(iObject);
					if(iObject != null)
					{
						iObject.Draw();
					}
				}
				else
				{
					iObject.ClearDraw();
				}
			}
			else
			{
				iObject.ClearDraw();
				continue;
			}

			if(iObject.Type == InterfaceType.Group)
			{
				// offset and nextRow are in multiples of the size of the scaleBy template member;
				// scaleBy -1, no renderer and no sprite, or an unknown sprite name turns spacing
				// off.
				Vector3 offset = iObject.group.offset;
				Vector3 nextRow = iObject.group.nextRow;

				if(iObject.group.scaleBy == -1)
				{
					offset = Vector3.zero;
					nextRow = Vector3.zero;
				}
				// Find the size of the object thats going to be like a template for this group, regards size and offset for the spacing of elements
				else
				{
					InterfaceObject scaleByObject = iObject.group.interfaceObjects[iObject.group.scaleBy];
					InterfaceRenderer iRenderer = scaleByObject.renderer;
					
					if(iRenderer == null && scaleByObject.Sprite == null)
					{
						offset = Vector3.zero;
						nextRow = Vector3.zero;
					}
					else
					{
						AtlasSprite atlasSprite = iRenderer.atlas.sprites.Find(m=>m.name == scaleByObject.SpriteName);
						if(atlasSprite == null)
						{
							offset = Vector3.zero;
							nextRow = Vector3.zero;
						}
						else
						{
							// Example: a sprite 2 wide, with Scale and Size plus generationSize
							// both 1 and offset.x 1.1, puts 2.2 units between columns.
							Vector3 size = (atlasSprite.spriteInfo.size) * iObject.Scale * (scaleByObject.Size+ iObject.generationSize);
							offset.x = size.x * offset.x;
							offset.y = size.y * offset.y;
							offset.z = size.z * offset.z;
							
							nextRow.x = size.x * nextRow.x;
							nextRow.y = size.y * nextRow.y;
							nextRow.z = size.z * nextRow.z;
						}
					}
				}
				// Update interface objects within this group
				for(int g = 0; g < iObject.groups.Count; g++)
				{
					InterfaceGroup group = iObject.groups[g];
					
					// In the editor a copy with members but an empty name lookup clears
					// initialized so the next Initialize rebuilds.
					if(Application.isEditor && group.interfaceObjects.Count > 0 && group.interfaceObjectsByName.Count == 0)
					{
						initialized = false;
					}
					else
					{
						for( int j = 0; j < group.interfaceObjects.Count; j++)
						{
							InterfaceObject obj = group.interfaceObjects[j];
							// amountofRows is the number of items per row: amount 6 and rows 2
							// give 3, so copy 4 lands in row 1, column 1 and gets offset +
							// nextRow; zeros count as 1.
							int amountofRows = (iObject.group.amount == 0? 1: iObject.group.amount)/ (iObject.group.rows==0?1:iObject.group.rows);

							int row = g/((amountofRows ==0 ? 1:amountofRows));
							int column = g - (amountofRows*row);
							
							Vector3 realOffset = (offset * column) + (nextRow*row);
							obj.Offset = realOffset;
							
							if(ResetSprite(obj))
							{
								
								if(ReSizeAndRePosition(obj))
								{
									ResetCollider(obj);
									if(obj != null)
									{
										obj.Draw();
									}
								}
								else
								{
									obj.ClearDraw();
								}
							}
							else
							{
								obj.ClearDraw();
							}
							
						}
					}
				}
				if(Application.isEditor && iObject.group.interfaceObjects.Count > 0 && iObject.group.interfaceObjectsByName.Count == 0)
				{
					initialized = false;
				}
				else
				{
					// Update interfaces objects in this group
					for( int g = 0; g < iObject.group.interfaceObjects.Count; g++)
					{
						// Template members are only resized and positioned, never drawn or given
						// colliders.
						InterfaceObject obj = iObject.group.interfaceObjects[g];
						if(ResetSprite(obj))
						{
							ReSizeAndRePosition(obj);
						}
					}
				}

			}
		}

		// Cleared before the renderers draw; a renderer that reports failure clears initialized
		// and stops the remaining ones.
		repositionInterface = false;
		foreach(InterfaceRenderer iRenderer in renderers)
		{
			if(iRenderer.DrawInterface() == false)
			{
				initialized = false;
				return;
			}
		}
	}

	public bool ResetSprite(InterfaceObject iObject)
	{
		return false;
	}


	/// <summary>
	/// Sets the colier of the input.
	/// The input colider is used too check if the mouse is over the object.
	/// </summary>
	/// <param name="iObject">I object.</param>
	public void ResetCollider(InterfaceObject iObject)
	{
		// Buttons get a BoxCollider when first needed; size and center change only when the object
		// redraws or the screen resized. Without Center the box starts at the object's corner, so
		// its center sits half a size in from it.
		if(iObject.Type == InterfaceType.Button)
		{
			if(iObject.boxCollider == null)
			{
				iObject.boxCollider = iObject.gameObject.AddComponent<BoxCollider>();
			}
			if(iObject.boxCollider != null)
			{
				if(iObject.reDraw == true || repositionInterface == true)
				{
					iObject.boxCollider.size = iObject.ScaledSize;
					
					if(iObject.Center == false)
					{
						iObject.boxCollider.center = (iObject.ScaledSize/2) + iObject.Offset;
					}
					else
					{
						iObject.boxCollider.center = Vector3.zero + iObject.Offset;
					}
				}
			}
			
			// mouseOver works as a one-frame flag: it is consumed here, and a button not hovered
			// since the last call falls back to Normal.
			if(iObject.mouseOver == true)
			{
				iObject.mouseOver = false;
			}
			else if(iObject.mouseOver == false && iObject.ButtonState != ButtonState.Normal)
			{
				iObject.ButtonState = ButtonState.Normal;
			}

		}
		else if(Application.isEditor == true && Application.isPlaying == false)
		{
			// Outside play mode, objects that are not buttons lose any collider.
			if(iObject.GetComponent<Collider>() != null)
			{
				DestroyImmediate(iObject.GetComponent<Collider>());
			}
		}
	}
	
	public bool ReSizeAndRePosition(InterfaceObject iObject)
	{
		return false;
	}

	public void AddNewInterfaceObject(ref InterfaceObject interfaceObject)
	{

		// Keeps interfaceObjects sorted by InterfaceObjectCompareClass: a negative BinarySearch
		// result is the complement of the insert position, and an object the comparer finds equal
		// to an existing one is not added. The list must already be sorted by the same comparer.
		InterfaceObjectCompareClass c = new InterfaceObjectCompareClass();
		int index = this.interfaceObjects.BinarySearch(interfaceObject,c);
		if (index < 0)
		{
			interfaceObjects.Insert(~index, interfaceObject);
		}
	}
}
