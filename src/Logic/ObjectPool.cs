/*
 * Recycles instances of T through a stack. Get pops a released instance, or creates one with the
 * factory or new T(), and then runs the get callback. Release runs the release callback and pushes
 * the instance back. CountAll counts only creations, so CountActive is creations minus pooled
 * instances.
 */
using System;
using System.Collections.Generic;

namespace Logic
{
    public class ObjectPool<T> where T : new()
    {
        readonly Action<T> m_ActionOnGet;
        readonly Action<T> m_ActionOnRelease;
        readonly Stack<T> m_Stack = new Stack<T>();
        readonly Func<T> m_FuncCreate;

        public int CountAll { get; private set; }

        public int CountActive { get { return CountAll - CountInactive; } }

        public int CountInactive { get { return m_Stack.Count; } }

        public ObjectPool(Action<T> actionOnGet, Action<T> actionOnRelease, Func<T> funcCreate = null)
        {
            m_ActionOnGet = actionOnGet;
            m_ActionOnRelease = actionOnRelease;
            m_FuncCreate = funcCreate;
        }

        public T Get()
        {
            T element;
            if (m_Stack.Count == 0)
            {
                element = m_FuncCreate != null ? m_FuncCreate() : new T();
                // Only fresh creations increase CountAll; popped instances do not.
                CountAll++;
            }
            else
            {
                element = m_Stack.Pop();
            }

            if (m_ActionOnGet != null)
                m_ActionOnGet(element);
            return element;
        }

        public void Release(T element)
        {
            // Compares only against the most recently released object; logging does not stop the
            // push below.
            if (m_Stack.Count > 0 && ReferenceEquals(m_Stack.Peek(), element))
                LogicUtil.LogError("Internal error. Trying to destroy object that is already released to pool.");

            if (m_ActionOnRelease != null)
                m_ActionOnRelease(element);

            m_Stack.Push(element);
        }

        public void Dispose()
        {
            m_Stack.Clear();
            // Objects still handed out are no longer counted, so releasing them after this makes
            // CountActive negative.
            CountAll = 0;
        }
    }
}
