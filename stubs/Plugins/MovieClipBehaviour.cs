// Stand-in for the Flash movie-clip plug-in's component (MovieClipBehaviour): its clip plays for
// `length` seconds of frame time from when the component starts, then stops.
using UnityEngine;

public class MovieClipBehaviour : MonoBehaviour
{
	public float length = 1.0f;
	// Seconds played so far (a clone starts again from 0).
	public float elapsed { get; private set; }

	/// <summary>The clip this component plays.</summary>
	public MovieClip movieClip { get { return new MovieClip(this); } }

	void Update()
	{
		elapsed += Time.deltaTime;
	}
}

// The clip a MovieClipBehaviour plays (a view of its state).
public class MovieClip
{
	private readonly MovieClipBehaviour owner;

	public MovieClip(MovieClipBehaviour owner)
	{
		this.owner = owner;
	}

	public bool isPlaying { get { return owner.elapsed < owner.length; } }
}
