/*
 * Eases the transform's world position and local scale toward targets in two independent
 * coroutines. Each frame covers the remaining distance divided by a caller-supplied divisor.
 * FinishedAnimation fires once, and is then cleared, when whichever animation is still running
 * ends. CancelAnimation drops the subscribers and stops both animations without firing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AnimateTransform : MonoBehaviour
{
	public event EventHandler FinishedAnimation;

	protected float				finishedSqrMag	= 1.0f;
	bool						moving			= false;
	bool						resizing		= false;

	public void BeginMove(Vector3 targetPositionWorld, float afterTime, Func<float, float> divisorFromMagnitude)
	{
		// Restarting by name cancels a move already under way, so only one move runs at a time;
		// the new run sets the moving flag again.
		StopCoroutine("_Move");
		StartCoroutine("_Move", new AnimationContext(targetPositionWorld, afterTime, divisorFromMagnitude));
	}

	public void BeginResize(Vector3 targetScaleLocal, float afterTime, Func<float, float> divisorFromMagnitude)
	{
		StopCoroutine("_Resize");
		StartCoroutine("_Resize", new AnimationContext(targetScaleLocal, afterTime, divisorFromMagnitude));
	}

	public void CancelAnimation()
	{
		FinishedAnimation			= null;
		StopAllCoroutines();
		moving						= false;
		resizing					= false;
	}

	/// <summary>
	/// Fires only when neither animation is still running, and clears the handler before calling
	/// it, so each subscription fires at most once.
	/// </summary>
	void OnEnumeratorFinished()
	{
		if (moving || resizing)
		{
			return;
		}

		EventHandler		handler		= FinishedAnimation;
		FinishedAnimation				= null;

		if (handler != null)
		{
			handler(this, null);
		}
	}

	struct AnimationContext
	{
		public readonly Vector3				Target;
		public readonly float				Delay;
		public readonly Func<float, float>	DivisorFromMagnitude;

		public AnimationContext(Vector3 target, float delay, Func<float, float> divisorFromMagnitude)
		{
			Target					= target;
			Delay					= delay;
			DivisorFromMagnitude	= divisorFromMagnitude;
		}
	}

	IEnumerator _Move(object animContext)
	{
		moving						= true;
		AnimationContext	ctx		= (AnimationContext)animContext;

		if (ctx.Delay > 0.0f)
		{
			yield return new WaitForSeconds(ctx.Delay);
		}

		// Ends once the squared distance is within finishedSqrMag, which is one unit by default.
		// With a constant divisor of 2, a distance of 10 steps to 5, 2.5, 1.25 and 0.625, then
		// stops.
		while ((ctx.Target - transform.position).sqrMagnitude > finishedSqrMag)
		{
			Vector3		distance		= (ctx.Target - transform.position);
			transform.position			+= distance / ctx.DivisorFromMagnitude(distance.sqrMagnitude);

			yield return null;
		}

		moving								= false;
		OnEnumeratorFinished();
	}

	IEnumerator _Resize(object animContext)
	{
		resizing					= true;
		AnimationContext	ctx		= (AnimationContext) animContext;

		if (ctx.Delay > 0.0f)
		{
			yield return new WaitForSeconds(ctx.Delay);
		}

		while ((ctx.Target - transform.localScale).sqrMagnitude > finishedSqrMag)
		{
			Vector3		distance		= (ctx.Target - transform.localScale);
			transform.localScale		+= distance / ctx.DivisorFromMagnitude(distance.sqrMagnitude);

			yield return null;
		}

		resizing							= false;
		OnEnumeratorFinished();
	}
}
