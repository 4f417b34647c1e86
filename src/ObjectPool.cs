/*
 * Reuses instances from a stack. Preloaded and newly created objects get the one-time init action,
 * while a popped object is reset through its own Reset and then the reset action.
 */
using System;
using System.Collections.Generic;

namespace Nap.NapECS
{
    public class ObjectPool<T> 
        where T : class , IResetable, new()
    {
        private Stack<T> m_objectStack;
        private Action<T> m_resetAction;
        private Action<T> m_onetimeInitAction;

        public ObjectPool(int initialBufferSize, int preloadCount, Action<T> resetAction, Action<T> onetimeInitAction)
        {
            // initialBufferSize only sizes the stack, while preloadCount sets how many objects
            // exist from the start.
            m_objectStack = new Stack<T>(initialBufferSize);
            m_resetAction = resetAction;
            m_onetimeInitAction = onetimeInitAction;
            for (int i = 0; i < preloadCount; i++)
            {
                m_objectStack.Push(CreateObject());
            }
        }

        public T Spawn()
        {
            // An object created here skips the reset path and gets only the one-time init.
            if (m_objectStack.Count == 0)
            {
                return CreateObject();
            }

            T obj = m_objectStack.Pop();
            obj.Reset();
            if (m_resetAction != null)
            {
                m_resetAction(obj);
            }
            return obj;
        }

        public void Recycle(T obj)
        {
            // Only pushes the object; the reset waits until the object is spawned again.
            m_objectStack.Push(obj);
        }

        private T CreateObject()
        {
            T obj = new T();
            if (m_onetimeInitAction != null)
            {
                m_onetimeInitAction(obj);
            }
            return obj;
        }
    }
}
