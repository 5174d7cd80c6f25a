using System;
using UnityEngine;

/// <summary>
/// Singleton base class for plain MonoBehaviours.
/// </summary>
/// <typeparam name="T"></typeparam>
public abstract class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
{

    private static T _instance;
	private static bool destroyed = false;
    public static T Main
    {
        get
        {
            if (_instance == null && destroyed == false)
            {
                T[] objs = (T[])GameObject.FindObjectsOfType(typeof(T));

                // find the singleton, and if more than one possible one exists throw an exception
                if (objs.Length > 1)
                {
                    throw new ApplicationException("SingletonMonoBehaviour.SingletonAttemptedMultipleInstantiations");
                }

                // if no singleton exists, create one
                if (objs.Length == 0)
                {
                    // find the name of this class (type)
                    // look for a gameobject with the same name in the scene
                    // if no gameobject exists, create one and call it that name
                    // create a SingletonMonoBehaviour script and attach it the the gameobject
                    // return the singleton MonoBehaviour script
                    string typename = typeof(T).ToString();
                    GameObject go = GameObject.Find(typename);

                    if (go == null)
                    {
                        go = new GameObject();
                        go.name = typename;
                    }

                    // add the monobehaviour script creating our singleton
                    _instance = go.AddComponent<T>();

                }
                // one singleton exists, use it
                else
                {
                    _instance = objs[0];
                }
            }

            return _instance;
        }
    }

    public void OnDestroy()
    {
        destroyed = true;
    }

    public static T Create()
    {
        return Create(true);
    }
    public static T Create(bool persist)
    {
        T t = Main;
        if(persist)
        {
            DontDestroyOnLoad(t.gameObject);
        }
        return t;
    }
    protected SingletonMonoBehaviour(){}
}
