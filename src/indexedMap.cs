/*
 * Keeps values in insertion order in a list and maps each key to its list index, so values can be
 * read by position or by key.
 */
using System.Collections.Generic;

public class IndexedMap<T, U>
{

    private readonly List<U> m_List = new List<U>();
    private Dictionary<T, int> m_Dictionary = new Dictionary<T, int>();

    //---------------------------------------------------------------------
    // Public Functions
    //---------------------------------------------------------------------
    public bool Add(T key, U Value)
    {
        // Duplicate keys are rejected with false and leave the map unchanged.
        if (m_Dictionary.ContainsKey(key))
        {
            return false;
        }

        m_List.Add(Value);
        m_Dictionary.Add(key, m_List.Count - 1);

        return true;
    }

    public bool Remove(T key)
    {
        if (m_Dictionary.ContainsKey(key))
        {
            int index = m_Dictionary[key];
            m_List.RemoveAt(index);
            m_Dictionary.Remove(key);
            // RemoveAt shifts later values down by one, so every index above the removed one is
            // decremented. Keys are copied first so entries can be reassigned while looping.
            // Example: a, b, c at 0, 1, 2; removing b leaves c at 1.
            foreach (T other in new List<T>(m_Dictionary.Keys))
            {
                if (m_Dictionary[other] > index)
                    m_Dictionary[other] = m_Dictionary[other] - 1;
            }
            return true;
        }
        return false;
    }

    public void Clear()
    {
        m_List.Clear();
        m_Dictionary.Clear();
    }

    public bool Contains(T item)
    {
        return m_Dictionary.ContainsKey(item);
    }


    //---------------------------------------------------------------------
    // Properties
    //---------------------------------------------------------------------   
    public int Count
    {
        get { return m_List.Count; }
    }

    public U this[int index]
    {
        get { return m_List[index]; }
    }
    public U this[T key]
    {
        // An unknown key throws KeyNotFoundException from the dictionary lookup.
        get { return m_List[m_Dictionary[key]]; }
    }



}
