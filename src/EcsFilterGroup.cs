using System;
using System.Collections.Generic;

namespace Nap.NapECS
{
    /// <summary>
    /// As an IDisposable, a filter group can be scoped with a using statement.
    /// </summary>
    public class EcsFilterGroup : IDisposable
    {
        public List<EcsFilter> filterList;

        public EcsFilterGroup()
        {
            filterList = new List<EcsFilter>();
        }

        public void Destroy()
        {
        }

        public void Dispose()
        {
        }

        public void Refresh(EcsEntity entity)
        {
        }
    }
}
