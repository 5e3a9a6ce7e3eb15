/*
 * Keeps one shared component per type, held through weak references in a static dictionary keyed
 * by type. GetSharedInstance reuses a live entry. Otherwise it takes a T found under a scene root
 * transform, inactive children included, and failing that builds a new GameObject carrying T.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public static class SingletonBehaviours
{
	static SingletonBehaviours()
	{
		referenceDictionary = new Dictionary<Type, WeakReference>();
	}
	
	#region Singleton Interface

	public static T GetSharedInstance<T>() where T : MonoBehaviour, ISingletonBehaviour
	{
		WeakReference weakReference;
		if(referenceDictionary.TryGetValue(typeof(T), out weakReference))
		{
			// A destroyed or collected component compares equal to null here, which triggers a
			// fresh lookup.
			if(weakReference.Target as T == null)
			{
				weakReference = new WeakReference(FindOrCreateObject<T>());
			}
		}
		else
		{
			weakReference = new WeakReference(FindOrCreateObject<T>());
			referenceDictionary.Add(typeof(T), weakReference);
		}

		return (T) weakReference.Target;
	}
	#endregion
	#region Helper Classes and methods

	private static Dictionary<Type, WeakReference> referenceDictionary;
	
	private static T FindOrCreateObject<T>() where T : MonoBehaviour, ISingletonBehaviour
	{
		T t = null;

		IEnumerable<Transform> rootTransformList = FindActiveRootTransforms();
		// Each root with a match overwrites t, so the match under the last such root is returned.
		foreach (var item in rootTransformList)
		{
			var childs = item.GetComponentsInChildren<T>(true);
			if (childs.Length > 0)
			{
				t = childs[0];
			}
		}
		
		if(t != null)
		{
			return t;
		}

		var go = new GameObject("[Singleton] " + typeof(T).Name, new []{ typeof(T) });
		return go.GetComponent<T>();
	}

	private static IEnumerable<Transform> FindActiveRootTransforms()
	{
		foreach (var transform in UnityEngine.Object.FindSceneObjectsOfType(typeof(Transform)) as Transform[])
		{
			if (transform.parent == null)
			{
				yield return transform;
			}
		}
	}
	#endregion
}
