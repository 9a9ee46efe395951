/*
 * Instance lazily creates one shared T, using its parameterless constructor, the first time it is
 * read.
 */
namespace JalbeRix
{
public class Singleton<T> where T:class,new()
{
    private static readonly object syslock = new object();
    private static T _instance;
    
    public static T Instance
    {
        get
        {
            if (_instance==null)
            {
                _instance = new T();
            }
            return _instance;
        }
    }
}
}
