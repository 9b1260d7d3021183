// Stand-in for the publisher's PersistentManager<T>: a singleton component kept across scene loads. Instance
// finds the one in the scene, or makes one on first use.
using UnityEngine;

public class PersistentManager<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T s_instance;

	public static T Instance
	{
		get
		{
			if (s_instance == null)
			{
				s_instance = FindObjectOfType(typeof(T)) as T;
				if (s_instance == null)
					s_instance = new GameObject(typeof(T).Name).AddComponent<T>();
				DontDestroyOnLoad(s_instance.gameObject);
			}
			return s_instance;
		}
	}
}
