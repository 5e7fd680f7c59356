/*
 * Generic, lazily created singleton. When an instance's type implements the IResetData marker, the
 * instance is recorded in singtonList on first creation.
 */
using System.Collections.Generic;


public interface IResetData {}

public class Singleton <T> where T : new()
{
    /// <summary>
    /// Because this is a static field of a generic class, each Singleton&lt;T&gt; has its own list.
    /// </summary>
    static public List<IResetData> singtonList = new List<IResetData>();

	protected Singleton ()
	{
		// Debug.Assert runs only in DEBUG builds. It fails if another T is constructed after
		// Instance has been set.
		System.Diagnostics.Debug.Assert(instance == null);
	}
	
	public static bool Exists
	{
		get{ return instance!=null;}
	}
	
	static private T				instance = default (T);
	static private readonly object _lock = new object();
	
	public static T Instance
	{
		get{
            if (instance != null)
            {
                return instance;
            }
 
            lock (_lock)
            {
                if (instance != null)
                {
                    return instance;
                }
                
                instance = new T();
                
                if (instance is IResetData)
                {
                    singtonList.Add(instance as IResetData);
                }
            }
            
            return instance; 
		}
	}
}
