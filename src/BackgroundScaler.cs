/*
 * Scales the background once, so its width equals the UI active height times the screen aspect and
 * its ratio is kept; for example, 640 at 16:9 gives about 1138.
 */
using UnityEngine;

public class BackgroundScaler : MonoBehaviour
{
	[SerializeField]
	UIRoot						uiRoot;

	void Awake()
	{
		float				origX					= this.transform.localScale.x;
		float				origY					= this.transform.localScale.y;
		float				origRatio				= origX / origY;

		float				currentScreenRatio		= (float)Screen.width / (float)Screen.height;
		float				newScreenX				= uiRoot.activeHeight * currentScreenRatio;
		float				newScreenY				= newScreenX / origRatio;

		this.transform.localScale = new Vector3( newScreenX, newScreenY, 1.0f );
	}
}
