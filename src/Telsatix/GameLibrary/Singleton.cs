using UnityEngine;

namespace Telsatix.GameLibrary
{
	// Ugly, but I just need one singleton and I don't want annoying Instance.SomethingETC calls, today.
	public class Singleton<T> where T : new()
	{

		#region Field && Property

		private static T _sharedInstance;

		public static T sharedInstance
		{
			get {
				// The check and creation are not locked, so two threads reading at once could each
				// make an instance.
				if(null == _sharedInstance)
				{
					_sharedInstance = new T();
				}
				return _sharedInstance;
			}
		}
		#endregion
	}
}
