/*
 * Gives subclasses a static sharedInstance instantiated once from the Resources path Singletons/
 * plus the type's full name.
 */
using UnityEngine;

namespace Telsatix.GameLibrary
{
	// Static singleton that uses prefab instance
	public class SerializedSingletonBehaviour<T> : MonoBehaviour where T : MonoBehaviour
	{
		public static T sharedInstance
		{
			get
			{
				return SharedMonoBehaviour<T>.InstantiateFromAsset("Singletons/" + typeof(T).ToString());
			}
		}
	}
}
