using System;
using UnityEngine;
using Cydalor.Core;

/// <summary>
/// Use this class for making a singleton CoreBehaviour.
/// To use, simply inherit your class from it:
/// e.g. : public class MyClass : SingletonBehaviour<MyClass>
/// Then you will be able to call it using the static function MyClass.Main
/// IMPORTANT:  Normal rules regarding MonoBehaviours still apply, so make sure you don't use Awake in
/// a class that inherits from SingletonBehaviours.
/// Make sure to overwrite MonoBehaviour.OnDestroy() as well if you need to reference OnDestroy.
/// Use this style of singleton for classes that you know should have one only instance and should not be
/// replaced like an AssetBundleManager.
/// This style of singleton can do things that a singleton cannot. For instance, this type of singleton has
/// a grabbable instance through MyClass.Main.
/// This style has the option of instantiating itself automatically if it doesn't exist already.
/// </summary>
/// <typeparam name="T"></typeparam>
public abstract class SingletonBehaviour<T> : CoreBehaviour where T : CoreBehaviour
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
                else // one singleton exists, use it
                {
                    _instance = objs[0];
                }
            }

            return _instance;
        }
    }

    protected override void OnDestroy()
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

    protected SingletonBehaviour(){}
}
