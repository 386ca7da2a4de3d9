/*
 * Describes an extra renderer for a named atlas, with an optional material.
 */
using UnityEngine;

[System.Serializable]
public class InterfaceAdditionalRenderer
{
	[SerializeField]
	public Material	material;
	[SerializeField]
	public string	atlas = "";
	[SerializeField]
	public int		renderingOrder = -1;
}
