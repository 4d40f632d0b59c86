using UnityEngine;
 
 /// <summary>
 /// Be aware this will not prevent a non singleton constructor
 ///   such as `T myT = new T();`
 /// To prevent that, add `protected T () {}` to your singleton class.
 /// 
 /// As a note, this is made as MonoBehaviour because we need Coroutines.
 /// </summary>
 public class Singleton<T> : MonoBehaviour where T : MonoBehaviour 
{
	#region dvars
	private static T _instance;
	#endregion


	#region dprops
	/// <summary>
	/// 	returns an instance of this singleton.
	/// </summary>
	public static T Instance 
	{
		get 
        {
			return _instance;
		}
	}
	#endregion


	/// <summary>
	/// Awake this instance.
	/// </summary>
	protected virtual void Awake()
	{
		// The last instance to run Awake wins. Until some instance has awoken, Instance is null,
		// so other objects' Awake may see null.
		_instance = GetComponent<T>();
    }
 }
