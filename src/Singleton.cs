using UnityEngine;

/// <summary>
/// Instance finds the scene's T on first read and caches it; with none present it logs an error,
/// returns null and searches again on the next read.
/// </summary>
public class Singleton<T> : MonoBehaviour where T:MonoBehaviour{

	protected static T instance = null;

	public static T Instance{
		get{
			if(instance == null){
				instance = (T)FindObjectOfType(typeof(T));
				if(instance == null){
					Debug.LogError("An instance of "+typeof(T)+" is needed in the scene, but there is none.");
				}
			}
			return instance;
		}
	}

}
