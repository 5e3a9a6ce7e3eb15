using System;
using UnityEngine;

namespace Telsatix.GameLibrary
{
	/// <summary>
	/// Holds one shared instance per T; every lookup method returns the stored one first, so
	/// whichever runs first decides how it was made.
	/// </summary>
	public static class SharedMonoBehaviour<T> where T : MonoBehaviour
	{
		#region Fields

		private static T _sharedInstance = null;

		#endregion

		#region Static methods
		// sharedInstance or Find/Create/InstantiateFromAsset
		// have exclusive responsibility as of now.
		//
		// This restriction is added to ensure
		// that each of these methods behave
		// by their name.

		public static T Find()
		{
			if (_sharedInstance != null) 
			{
				return _sharedInstance;
			}
			
			// Takes the first object found when several exist, and that order is not defined.
			UnityEngine.Object[] objs = UnityEngine.Object.FindObjectsOfType(typeof(T));
			if (objs.Length <= 0) 
			{
				// Logs an error and returns null without caching, so the next call searches again.
				Debug.LogError(string.Format("Object of `{0}' not found.", typeof(T)));
				return null;
			}
			else 
			{
				_sharedInstance = (T)objs[0];
				return _sharedInstance;
			}
		}

		public static T Create()
		{
			// The name is worked out only when a new object has to be made.
			return Create(new Lazy<string>(GetObjectName));
		}
		
		public static T Create(Lazy<string> name)
		{
			if (_sharedInstance != null)
			{
				return _sharedInstance;
			}
			
			GameObject go = new GameObject(name());
			_sharedInstance = go.AddComponent<T>();
			
			return _sharedInstance;
		}
		
		public static T InstantiateFromAsset(string assetPath)
		{
			Contract.AssertArgumentNotNull(assetPath, "assetPath");
			
			if (_sharedInstance != null)
			{
				return _sharedInstance;
			}
			
			// Passing true makes a missing asset throw instead of storing null.
			_sharedInstance = UnityUtility.InstantiateAsset<T>(assetPath, true);
			// The clone is renamed so it reads as "T (Shared)" instead of the default "(Clone)"
			// name.
			_sharedInstance.name = GetObjectName();
			
			return _sharedInstance;
		}
		
		public static T InstantiateFromAsset(Lazy<string> assetPath)
		{
			Contract.AssertArgumentNotNull(assetPath, "assetPath");
			
			if (_sharedInstance != null)
			{
				return _sharedInstance;
			}
			
			_sharedInstance = UnityUtility.InstantiateAsset<T>(assetPath(), true);
			_sharedInstance.name = GetObjectName();
			
			return _sharedInstance;
		}

		private static string GetObjectName()
		{
			// Not equals to the name of a concrete type,
			// However confusion of their types must be avoided by some means.
			return string.Format("{0} (Shared)", typeof(T));
		}
		#endregion
	}
}
