/*
 * Small static helpers for shuffling lists, wrapping angles, inverting colours, drawing a tinted
 * GUI box and building a cached quad mesh.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public static class ExtensionMethods
{
	/// <summary>
	/// Fisher–Yates shuffle in place: each step swaps position n with a random index from 0 to n. A
	/// new System.Random is created on every call.
	/// </summary>
	public static void Shuffle<T>(this IList<T> list)
	{
		System.Random rnd = new System.Random();
		int n = list.Count;
		while (n > 1)
		{
			n--;
			var k = rnd.Next(n + 1);
			T value = list[k];
			list[k] = list[n];
			list[n] = value;
		}
	}

	/// <summary>
	/// Wraps an angle in degrees into -180 to 180 by whole turns. Example: 370 becomes 10, -190
	/// becomes 170, and 180 is left as it is.
	/// </summary>
	public static float CorrectRotation(this float value)
	{
		while (value > 180)
		{
			value = value - 360;
		}
		while (value < -180)
		{
			value = value + 360;
		}
		return value;
	}

	public static void DrawBox(Rect pos, Color col)
	{
		// A new texture is created on every call and destroyed once drawn.
		Texture2D texture = new Texture2D(1, 1);
		texture.SetPixel(1, 1, col);
		texture.Apply();
		// Sets GUI.color to white at 30% alpha and leaves it that way for later GUI calls in the
		// same pass.
		GUI.color = new Color(1, 1, 1, 0.3f);
		GUIStyle ostyle = new GUIStyle();
		ostyle.normal.background = texture;
		GUI.Box(pos, GUIContent.none, ostyle);
		UnityEngine.Object.Destroy(texture);
	}

	public static Color InvertColor(this Color color)
	{
		// Only RGB is inverted; alpha is kept.
		return (new Color(1 - color.r, 1 - color.g, 1 - color.b, color.a));
	}


	private static Vector3[] verts;
	private static int[] triangles;
	private static Vector2[] meshUV;
	private static Mesh m;
	private static Vector2 _meshsize_ = Vector2.one;
	/// <summary>
	/// Builds a one-unit quad centred on the origin once and returns that same Mesh afterwards, so
	/// every caller shares it. Unity's null check on m rebuilds the mesh if it was destroyed.
	/// Triangles 0-1-2 and 2-3-0 cover the corners top-left, top-right, bottom-right and
	/// bottom-left, with matching UVs.
	/// </summary>
	public static Mesh GetQuadMesh()
	{
		if (m) return m;

		verts = new Vector3[4] {
			new Vector3(_meshsize_.x / 2 * -1, _meshsize_.y / 2, 0),
			new Vector3(_meshsize_.x / 2, _meshsize_.y/2, 0),
			new Vector3(_meshsize_.x / 2, _meshsize_.y/2 * -1, 0),
			new Vector3(_meshsize_.x / 2 * -1, _meshsize_.y / 2 * -1, 0)
		};
		triangles = new int[6] { 0, 1, 2, 2, 3, 0 };
		meshUV = new Vector2[4] {
			new Vector2(0, 1),
			new Vector2(1, 1),
			new Vector2(1, 0),
			new Vector2(0, 0)
		};
		m = new Mesh();
		m.vertices = verts;
		m.triangles = triangles;
		m.uv = meshUV;
		m.RecalculateBounds();
		m.RecalculateNormals();
		return m;
	}
}
