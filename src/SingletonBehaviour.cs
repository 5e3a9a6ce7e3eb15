using Telsatix.GameLibrary;
using UnityEngine;

// Ugly, but fast and effeciency. I hate static.
public class SingletonBehaviour<T> : MonoBehaviour
    where T : MonoBehaviour
{
    public static T sharedInstance
    {
		get {
			// The name is built lazily and used only if no shared instance exists yet.
			return Telsatix.GameLibrary.SharedMonoBehaviour<T>.Create(() => {
				return "[Singleton] " + typeof(T).ToString();
			});
		}
    }
}
