// Stand-in for the 2D sprite plug-in's bordered sprite component (exSpriteBorder): it holds its
// tint; Commit() makes the set tint the shown one. Nothing is drawn.
using UnityEngine;

public class exSpriteBorder : MonoBehaviour
{
	public Color color = Color.white;

	// The tint at the last Commit().
	public Color committedColor { get; private set; }

	public void Commit()
	{
		committedColor = color;
	}
}
