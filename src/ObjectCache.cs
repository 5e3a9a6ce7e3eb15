/*
 * Pools instances of one prefab in a fixed-size array used as a stack, so they can be reused
 * instead of created again. InstantiateCache fills the pool through a coroutine that yields a
 * frame whenever its real-time budget runs out. GetObject pops the top object and ReturnObject
 * pushes one back. Slots 0 to stackPosition hold pooled objects and the slots above are null;
 * pushing into a full pool destroys the object.
 */
using UnityEngine;
using System;
using System.Collections;

public class ObjectCache : MonoBehaviour {
	#region Field && Property
	
	[SerializeField]
	private int _cacheSize = 128;
	
	[SerializeField]
	private int _cacheTopupAmount = 10;
	
	[SerializeField]
	private float _cacheTimeout = 0.01f;
	
	[SerializeField]
	private bool disableCachedObjects = true;
	
	[SerializeField]
	private bool storeInOwnTransform = true;
	
	[SerializeField]
	private GameObject prefab;
	
	private GameObject[] objectCache;
	
	/// <summary>
	/// Index of the top pooled object; -1 means empty.
	/// </summary>
	private int stackPosition = -1;
	
	#endregion

	#region Interface
	public void InstantiateCache() {
		this.InstantiateCache(() => {});
	}

	public void InstantiateCache(Action onFinish) {
		this.InstantiateCache(_cacheSize, onFinish);
	}
	
	public void InstantiateCache(int amount, Action onFinish) {
		this.StartCoroutine(this.CR_InstantiateCache(amount, onFinish));
	}
	
	
	private IEnumerator CR_InstantiateCache(int amount, Action onFinish) {
		if(_cacheSize < 1) {
			throw new Exception("InstantiateCache called for cache-size == 0!");
		}
		
		if(this.prefab == null) {
			throw new Exception("InstantiateCache called without setting a prefab!");
		}
		
		// Sized once from _cacheSize; StartCoroutine runs this body up to its first yield, so the
		// array exists when InstantiateCache returns.
		if(this.objectCache == null) {
			this.objectCache = new GameObject[_cacheSize];
		}
		
		float t = Time.realtimeSinceStartup;
		int count = 0;
		
		for(int i = 0; i < amount; i++) {
			GameObject go = (GameObject)Instantiate(prefab);
			if(!this.PushObject(go)) {
				Destroy(go);
				break;
			}
			
			count++;
			
			// After _cacheTimeout seconds of real time (0.01 is 10 ms), it waits one frame, which
			// spreads a large fill over several frames.
			if(Time.realtimeSinceStartup >= t + _cacheTimeout) {
				yield return null;
				t = Time.realtimeSinceStartup;
				count = 0;
			}
		}
		
		onFinish();
	}
	
	public GameObject GetObject() {
		// A top-up starts here; its first yield comes only after a push, so the pop below finds an
		// object.
		if(this.objectCache == null || this.objectCache.Length == 0 || this.stackPosition == -1) {
			InstantiateCache(_cacheTopupAmount, () => {});
		}
		
		GameObject go = this.objectCache[this.stackPosition];
		this.objectCache[this.stackPosition] = null;
		if(disableCachedObjects) {
			go.SetActive(true);
		}
		
		this.stackPosition--;
		
		return go;
	}
	
	public void ReturnObject(GameObject obj) {
		if(this.prefab == null) {
			throw new Exception("[ObjectCache:ReturnObject] No prefab set!");
		}
		
		this.PushObject(obj);
	}
	
	private bool PushObject(GameObject obj) {
		if(this.objectCache == null) {
			InstantiateCache(0, () => {});
		}
		
		if(this.stackPosition + 1 == this.objectCache.Length) {
			Destroy(obj);
			return false;
		}
		
		if(disableCachedObjects) {
			obj.SetActive(false);
		}
		if(storeInOwnTransform) {
			obj.transform.parent = this.transform;
		}
		
		this.stackPosition++;
		this.objectCache[this.stackPosition] = obj;
		
		return true;
	}
	
	public void FreeMemory() {
		if(this.objectCache == null) {
			return;
		}
		
		for(int i = 0; i < this.objectCache.Length; i++) {
			if(this.objectCache[i] == null) {
				break;
			}
			
			Destroy(this.objectCache[i]);
			this.objectCache[i] = null;
		}
		this.stackPosition = -1;
	}
	#endregion
}
