// Stand-in for the UI kit's root component (UIRoot): it holds the UI's height in virtual pixels.
using UnityEngine;

public class UIRoot : MonoBehaviour
{
	public int activeHeight = 720;
}
