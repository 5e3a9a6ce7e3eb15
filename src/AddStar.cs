/*
 * Keeps this object over its parent on screen, mapping the parent's position from circle-camera
 * space to overlay-camera space every frame.
 */
using UnityEngine;

public class AddStar : MonoBehaviour
{

	Circle	circle		= null;
	Camera	overlayCamera;
	Camera	circleCamera;


	void Awake()
	{
		circle			= (Circle)GameObject.FindObjectOfType(typeof(Circle));
		overlayCamera	= GameObject.FindGameObjectWithTag("OverlayCamera").camera;
		circleCamera	= GameObject.FindGameObjectWithTag("CircleCamera").camera;
	}

	void Update()
	{
		if(circle != null && overlayCamera != null && transform.parent != null)
		{
			// The screen point keeps the circle camera's depth as z, and the overlay camera reuses
			// that depth when converting back.
			Vector3 screenPos		= circleCamera.WorldToScreenPoint(transform.parent.position);
			transform.position		= overlayCamera.ScreenToWorldPoint(screenPos);
		}
	}
}
