/*
 * Creates one instance of T through its parameterless constructor on the first access to Instance,
 * and returns that instance after that.
 */
using System;

public class Singleton<T> where T : Singleton<T>
{
    private static T _instance;

    public static T Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = (T)Activator.CreateInstance(typeof(T));
            }

            return _instance;
        }
    }
}
