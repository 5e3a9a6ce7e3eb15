// Stand-in for the 2D sprite plug-in's atlas asset (exAtlas): a list of named elements; an
// element's index is its place in elementNames.
using System;
using UnityEngine;

public class exAtlas : ScriptableObject
{
	public string[] elementNames = new string[0];

	/// <summary>The index of the element of that name, or -1 when the atlas has none.</summary>
	public int GetIndexByName(string name)
	{
		return elementNames == null ? -1 : Array.IndexOf(elementNames, name);
	}
}
