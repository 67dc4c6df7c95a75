using UnityEngine;
using UnityEngine.SceneManagement;

//  Usage:-
//  public class GameManager : Singleton < GameManager > {
//      GameManager() {} // Make sure that the constructor is protected
//  }

// 이 클래스를 사용하려면 인스턴스 호출이 있은 후부터 사용 할 것...
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{	
	/// <summary>
	/// Lazy lookup in the scene. If no T exists it logs an error and returns null, and searches
	/// again on the next access.
	/// </summary>
	public static T Instance {
        get
        {
			if (instance == null) {
				instance = FindObjectOfType(typeof(T)) as T;
                if (instance == null)
                {
                    Debug.LogError("null instance : " + typeof(T).Name);
                }
            }
  
			return instance;
		}
	}

    /// <summary>
    /// This also caches any instance it finds. It returns true only when no T is in the scene.
    /// </summary>
    public static bool IsNull()
    {
        if (instance == null)
        {
            instance = FindObjectOfType(typeof(T)) as T;
        }

        return instance == null;
    }


    public static void RemoveInstance()
    {
        if (instance == null) { return; }

        // Clears only the cached reference, so the next access searches the scene again.
        instance = null;
    }

    private static T instance;
}
