/*
 * Static helpers for Unity objects: component lookup by interface, instantiating and loading from
 * Resources, destroying, reparenting with keep or reset options, searching a hierarchy, and
 * callbacks after a delay in seconds or frames. InstantiateAsset builds on LoadAsset, and the
 * delays run as coroutines on a host behaviour.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Telsatix.GameLibrary
{
	public static class UnityUtility
	{
		#region GetInterface, FindInterface
		public static T GetInterface<T>(GameObject go) where T : class
		{
			Contract.AssertArgumentNotNull(go, "go");
			
			// Returns null, not a failure, when no component of type T is attached.
			return go.GetComponent(typeof(T)) as T;
		}
		
		public static T FindInterface<T>(GameObject go) where T : class
		{
			Contract.AssertArgumentNotNull(go, "go");
			
			// Tests each component with is T, so interfaces and subclasses match; the first match
			// in component order wins.
			return Array.Find(go.GetComponents<Component>(), c => c is T) as T;
		}
		#endregion
		
		#region Instantiate, Find
		public static T Instantiate<T>(T obj) where T : UnityEngine.Object
		{
			Contract.AssertArgumentNotNull(obj, "obj");
			
			return (T)GameObject.Instantiate(obj);
		}
		
		public static T FindObjectOfType<T>() where T : UnityEngine.Object
		{
			return (T)UnityEngine.Object.FindObjectOfType(typeof(T));
		}
		#endregion
		
		#region Destroy Object
		public static void DestroyGameObject(GameObject go)
		{
			GameObject.Destroy(go);
		}
		
		public static void DestroyGameObject(Component component)
		{
			// A null or destroyed component is ignored instead of throwing.
			if(component == null)
			{
				return;
			}
			
			DestroyGameObject(component.gameObject);
		}
		#endregion
		
		#region Resources.Load, Instantiate
		
		public static T LoadAsset<T>(string assetPath, bool enforceExists = false) where T : UnityEngine.Object
		{
			Contract.AssertArgumentNotNull(assetPath, "assetPath");

			T _object = (T)Resources.Load(assetPath, typeof(T));
			// Without enforceExists, a missing asset or one of another type returns null.
			if (enforceExists && (_object == null))
			{
				throw new InvalidOperationException(string.Format("Asset not found at `{0}'.", assetPath));
			}

			return _object;
		}
		
		public static T InstantiateAsset<T>(string assetPath, bool enforceExists = false) where T : UnityEngine.Object
		{
			Contract.AssertArgumentNotNull(assetPath, "assetPath");
			
			T _object = LoadAsset<T>(assetPath, enforceExists);
			if (_object == null)
			{
				return null;
			}
			
			return Instantiate(_object);
		}
		#endregion - Resources.Load
		
		#region AttachChild
		/// <summary>
		/// Saves the requested local values, reparents, restores them, then applies resets, so a
		/// Reset flag wins over a Keep flag for the same part. E.g. with KeepLocalPosition, a root
		/// child at (5,0,0) attached to an unrotated, unscaled parent at (2,0,0) keeps local
		/// (5,0,0) and so moves to world (7,0,0).
		/// </summary>
		public static void AttachChild(this Transform transform, Transform child, AttachChildOptions options)
		{
			Contract.AssertArgumentNotNull(transform, "transform");
			Contract.AssertArgumentNotNull(child, "child");
			
			Vector3? 		oldLocalPosition 		= null;
			Quaternion? 	oldLocalRotation 		= null;
			Vector3?		oldLocalScale 			= null;
			
			if ((options & AttachChildOptions.KeepLocalPosition) != 0)
			{
				oldLocalPosition = child.localPosition;
			}
			
			if ((options & AttachChildOptions.KeepLocalRotation) != 0)
			{
				oldLocalRotation = child.localRotation;
			}
			
			if ((options & AttachChildOptions.KeepLocalScale) != 0)
			{
				oldLocalScale = child.localScale;
			}
			
			// Assigning parent keeps the world pose, so local values change here unless they are
			// restored below.
			child.parent = transform;
			
			if (oldLocalPosition != null)
			{
				child.localPosition = oldLocalPosition.Value;
			}
			
			if (oldLocalRotation != null)
			{
				child.localRotation = oldLocalRotation.Value;
			}
			
			if (oldLocalScale != null)
			{
				child.localScale = oldLocalScale.Value;
			}
			
			if ((options & AttachChildOptions.ResetLocalPosition) != 0)
			{
				child.localPosition = Vector3.zero;
			}
			
			if ((options & AttachChildOptions.ResetLocalRotation) != 0)
			{
				child.localRotation = Quaternion.identity;
			}
			
			if ((options & AttachChildOptions.ResetLocalScale) != 0)
			{
				child.localScale = Vector3.one;
			}
		}
		
		public static void AttachChild(this Transform transform, Transform child)
		{
			AttachChild(transform, child, AttachChildOptions.None);
		}
		#endregion
		
		// 名前で GameObject検索をかける. 子以下も検索する.
		public static GameObject GameObjectFind(GameObject obj, string name)
		{
			// Depth-first and pre-order: obj itself is checked first, then each child subtree in
			// order.
			if (obj.name == name) 
			{
				return obj;
			}
			
			foreach (Transform child in obj.transform)
			{
				GameObject candidate = GameObjectFind(child.gameObject, name);
				if (candidate != null)
				{
					return candidate;
				}
			}
			
			return null;
		}
		
		/// <summary>
		/// Lazily yields every descendant, not t itself, each followed by its own subtree.
		/// </summary>
		public static IEnumerable<Transform> GetChildren(this Transform t)
		{
			foreach(Transform child in t)
			{
				yield return child;
				
				foreach(Transform grandchild in GetChildren(child))
				{
					yield return grandchild;
				}
			}
		}
		
		#region タイマー処理
		public static void WaitTimer(MonoBehaviour host, float time, Action callback)
		{
			// The coroutine runs on host, so the callback is lost if host's GameObject is disabled
			// or destroyed first.
			host.StartCoroutine(_WaitTimer(time, callback));
		}
		
		private static System.Collections.IEnumerator _WaitTimer(float time, Action callback)
		{
			// WaitForSeconds counts scaled time, so a timeScale of 0 holds the callback back.
			yield return new WaitForSeconds(time);
			callback();
		}
		
		public static void WaitFrames(MonoBehaviour host, int frames, Action callback)
		{
			host.StartCoroutine(_WaitFrames(frames, callback));
		}
		
		private static System.Collections.IEnumerator _WaitFrames(int frames, Action callback)
		{
			// StartCoroutine runs this up to the first yield, so frames of 0 or less calls back
			// inside WaitFrames itself; 2 calls back two frames later.
			for(int i = 0; i < frames; i++)
			{
				yield return null;
			}
			callback();
		}
		#endregion
	}
}
