/*
 * Lazily creates one instance of T on a new GameObject named after T and keeps it across scene
 * loads.
 */
using UnityEngine;

///<summary>
///SingletonBehaviour
///Prefabをロードせずインスタンスを生成する
///</summary>
public class SingletonBehaviour<T> : MonoBehaviour where T : SingletonBehaviour<T>
{
    private static T mInstance;

    public static T Instance
    {
        get
        {
            // A destroyed instance compares equal to null, so the next access builds a new one.
            if (mInstance == null)
            {
                mInstance = new GameObject(typeof(T).Name)
                            .AddComponent<T>() as T;

                DontDestroyOnLoad(mInstance.gameObject);
            }

            return mInstance;
        }
    }
}
