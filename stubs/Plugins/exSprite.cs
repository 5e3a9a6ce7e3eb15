// Stand-in for the 2D sprite plug-in's sprite component (exSprite): it holds its size, tint, atlas
// and the atlas element it shows. Nothing is drawn.
using UnityEngine;

public class exSprite : MonoBehaviour
{
	public float width;
	public float height;
	public Color color = Color.white;
	public exAtlas atlas;
	// The atlas element shown (-1 before any SetSprite).
	public int index = -1;

	public void SetSprite(exAtlas atlas, int index, bool useAtlasSize)
	{
		this.atlas = atlas;
		this.index = index;
	}
}
