/// <summary>
/// Base class for creating singletons that are not monobehaviours.
/// To use, simply inherit your singleton class from:
/// Singleton<YourClassName>
/// e.g. : public class MyClass : Singleton<MyClass>
/// </summary>
/// <typeparam name="T"></typeparam>
public class Singleton<T> where T : class, new()
{
    private static T _instance;

    public static T Instance
    {
        get 
        {
            if (_instance == null)
            {
                _instance = new T();
            }

            return _instance;
        }
    }

    public static T Create() 
    {
        return Instance;
    }
}
