using System.Collections.Generic;
using UnityEngine;

public class IconPictureReferenceBank : MonoBehaviour
{
	public List<Sprite> Icons;

	public static IconPictureReferenceBank Instance;

	/// <summary>
	/// Singleton. A second bank destroys only its own component and leaves its GameObject in place.
	/// </summary>
	private void Awake()
	{
		if (Instance == null)
		{
			Instance = this;
		}
		else
		{
			Object.Destroy(this);
		}
	}

	/// <summary>
	/// Linear search by sprite name, where the first match wins. A null name or no match returns
	/// null.
	/// </summary>
	public Sprite GetImage(string name)
	{
		if (name != null)
		{
			foreach (Sprite icon in Icons)
			{
				if (icon.name == name)
				{
					return icon;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Clears Instance when the bank that holds it is destroyed; a duplicate removed in Awake leaves it.
	/// </summary>
	private void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}
}
