using System.Collections.Generic;
using UnityEngine;
using System;

[Serializable]
[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class UIManager : MonoBehaviour {

	/* 
	 * Before Setting up the UI Manager please make sure that the pictures are set as sprites.
	 * It does not work with a texture.
	 */

	#region Atlas Variables

	/*
	 * The texture of the atlas that is rendered.
	 */
	public Texture2D atlasTexture;

	/* 
	 * The name of the atlas.
	 */
	public string atlasName = "";

	/*
	 * The path of the atlas.
	 */
	public string atlasPath = "";
	public List<AtlasSprite> sprites = new List<AtlasSprite>();

	/*
	 * This array is only for font atlases and 
	 * maps the ascii codes to the index of the 
	 * 'AtlasSprites' list. 
	 * This is the way to get the correct sprite to render the correct character.
	 */
	public int[] letters = new int[256];

	#endregion

	/*
	 * The Manager only renders the elements, when the field is true.
	 * It's public for easy access.
	 */
	public bool active = true;

	/*
	 * If the UIManager is set as fontManager. 
	 * This is necessary to determine the size of the rows for the text render.
	 */
	public bool isFontManager = false;


	/*
	 * If the UIManager is set as fontManager the row height of the lines.
	 * After the Start() methode this variable holds the value.
	 * Don't change it in the editor.
	 * 
	 */
	public float rowHeight = 0f;

	/*
	 * The width and height of the atlas texture.
	 * Will be automatically overwritten.
	 */
	float width = 0f;
	float height = 0f;


	/*
	 * After Start() both Vectors are set.
	 * They represent the start and end(bottom, left | up, right) point of the visible plane.
	 * With this field you can calculate the scaling-ratio to see the same scene with every screen size.
	 * Don't change it in the editor. It will be automatically overwritten.
	 */
	public Vector3 screenStart;
	public Vector3 screenEnd;

	/*
	 * A list of every UI element to render.
	 * Public for easy access.
	 */
	public List<UIElement> uiElements = new List<UIElement>();

	/*
	 * The used camera in the scene.
	 */
	private Camera uiCamera;

	/*
	 * The used Material
	 */
	private Material material;

	/*
	 * The used Mesh
	 */
	private Mesh mesh;


	/*
	 *	Before the first update is called, this function is executed.
	 */
	private void Start ()
	{
		// An existing shared mesh is reused; only a fresh one is marked dynamic, since it is
		// rebuilt every frame.
		mesh = gameObject.GetComponent<MeshFilter> ().sharedMesh;

		if (mesh == null) {
			mesh = new Mesh ();
			mesh.MarkDynamic ();
		}

		material = new Material (Shader.Find ("Mobile/Particles/Alpha Blended Cutout"));
		material.mainTexture = atlasTexture;

		gameObject.GetComponent<MeshRenderer> ().sharedMaterial = material;
		gameObject.GetComponent<MeshFilter> ().sharedMesh = mesh;

		// Read here, so the atlas texture must be assigned before Start or this throws.
		width = atlasTexture.width;
		height = atlasTexture.height;

		// Falls back to the main camera when no dedicated UI camera is set.
		uiCamera = Controls.UICamera;
		if (uiCamera == null) {
			uiCamera = Controls.MainCamera;
		}
		screenStart = uiCamera.ScreenToWorldPoint (new Vector3 (0, 0, 0));
		screenEnd = uiCamera.ScreenToWorldPoint (new Vector3 (Screen.width, Screen.height, 0));

		int j = 0;

		foreach (AtlasSprite sp in sprites) {
			if (isFontManager && sp.h > rowHeight) {
				rowHeight = sp.h;
			}
			if (isFontManager) {
				int id = sp.id;
				// The sprite id indexes a 256-slot table, so font sprite ids must be in 0..255.
				letters [id] = j;
				j++;
			}
			if (isFontManager) {
				sp.CalculateUnityCoordinates (ref uiCamera, ref screenStart, width, height, 2f);
			} else {
				sp.CalculateUnityCoordinates (ref uiCamera, ref screenStart, width, height, 1f);
			}

		}


		if (isFontManager) {

			// Row height is converted from pixels to world units, with 2 pixels of padding, then
			// halved to match the 2f scale used for font sprites.
			Vector3 biggestHeightPos = uiCamera.ScreenToWorldPoint (new Vector3(0, rowHeight+2, 0));
			rowHeight = Vector2.Distance (new Vector2 (0, screenStart.y), new Vector2 (0, biggestHeightPos.y))/2f;

		}
		
	}

	/*
	 *  This function adds an UIElement to the UIManager.
	 */
	public void AddUIElement (UIElement uiElement)
	{
		uiElement.Initialize (this);
		uiElements.Add (uiElement);

	}

	/*
	 * Changes the script's activity, but the drawing of the elements.
	 * Is called when the player presses the 'F9' key.
	 */
	void Update()
	{
		// Only the key release toggles, so holding F9 flips the display once.
		if (Input.GetKeyUp (KeyCode.F9)) {
			active = !active;
		}
	}



	/*
	 * Calls the updates and Builds the mesh with the new vertices, colors, uv-coords.
	 */
	private void LateUpdate ()
	{
		// Elements update before the mesh is built, so this frame's positions and colors are what
		// gets drawn.
		foreach (UIElement e in uiElements) {
			e.Update ();
		}
		BuildMesh ();
	}



	private void BuildMesh ()
	{
		// While inactive the mesh is emptied every frame rather than left stale, so nothing from
		// the last active frame stays on screen.
		if (!active) {
			mesh.Clear ();
			return;
		}

		int numElements = uiElements.Count;

		int numUIElements = 0;

		foreach (UIElement e in uiElements) {
			numUIElements += e.guiElements.Count;
		}

		// Four vertices, four UVs, four colors and six triangle indices (two triangles) per GUI
		// element; 10 elements give 40 vertices and 60 indices.
		Vector3[] vertices = new Vector3[4 * numUIElements];
		Vector2[] uvs = new Vector2[4 * numUIElements];
		int[] triangles = new int[6 * numUIElements];
		Color[] colors = new Color[4 * numUIElements];

		int k = 0;

		for (int i = 0; i < numElements; i++) {

			for (int j = 0; j < uiElements [i].guiElements.Count; j++) {


				int vertIndex = k * 4;
				int triIndex = k * 2 * 3;

				// The slot counter advances even for inactive elements, so their quads stay as
				// zeroed, invisible vertices and later slots keep fixed offsets.
				k++;

				UIElement el = uiElements [i];
				if (el.active) {

					HGUIElement elem = el.guiElements [j];

					// The sprite index must lie within the atlas list, or the indexer throws and
					// no mesh is built this frame.
					AtlasSprite s = sprites [elem.sprite];
					SpriteInfo info = s.spriteInfo;

					Vector3 size = info.size;
					size.x *= elem.size.x;
					size.y *= elem.size.y;

					MeshCalculation.CalculateMesh (new Vector3 (elem.position.x, elem.position.y, elem.depth), size, ref vertices, ref uvs, ref triangles, ref colors, vertIndex, triIndex, ref info, ref elem.color, 0f);

				}
			}
		}

		// Clear comes before assigning vertices so the old triangle indices never point past a
		// shorter new vertex array.
		mesh.Clear ();
		mesh.vertices = vertices;
		mesh.uv = uvs;
		mesh.colors = colors;
		mesh.triangles = triangles;
	}

}
