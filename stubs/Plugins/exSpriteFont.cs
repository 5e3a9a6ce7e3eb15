// Stand-in for the 2D sprite plug-in's bitmap-font text component (exSpriteFont): it holds its
// text and tint. Nothing is drawn.
using UnityEngine;

public class exSpriteFont : MonoBehaviour
{
	public string text = "";
	public Color color = Color.white;
}
