/*
 * Marker attributes for inspector fields that carry no data of their own.
 */
using UnityEngine;

public class EnumFlagsAttribute : PropertyAttribute
{
	public EnumFlagsAttribute() { }
}

public class EnumAttribute : PropertyAttribute
{
	public EnumAttribute() { }
}
