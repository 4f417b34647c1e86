using System;
using System.Collections.Generic;

namespace Nap.NapECS
{
    /// <summary>
    /// new() lets the pool construct T itself, and class means callers hold references to pooled
    /// objects, not copies.
    /// </summary>
    public class ObjectPool<T> 
        where T : class , IResetable, new()
    {
        private Stack<T> m_objectStack;
        private Action<T> m_resetAction;
        private Action<T> m_onetimeInitAction;

        public T New()
        {
            return null;
        }

        public void Store(T obj)
        {
        }
    }
}
