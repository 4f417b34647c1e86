/*
 * Holds a world's filters and keeps each filter's membership in step with an entity's current
 * components; Dispose and Destroy empty every filter and then drop them.
 */
using System;
using System.Collections.Generic;

namespace Nap.NapECS
{
    public class EcsFilterGroup : IDisposable
    {
        public List<EcsFilter> filterList;

        public EcsFilterGroup()
        {
            filterList = new List<EcsFilter>();
        }

        public void Destroy()
        {
            Dispose();
        }

        public void Dispose()
        {
            foreach (EcsFilter filter in filterList)
            {
                filter.Destroy();
            }
            filterList.Clear();
        }

        public void Refresh(EcsEntity entity)
        {
            foreach (EcsFilter filter in filterList)
            {
                bool isCompatible = filter.IsCompatible(entity);
                // Adds only non-members and removes only members, so a repeated Refresh with
                // unchanged components does nothing.
                if (isCompatible && !filter.Contains(entity))
                {
                    filter.AddEntityToFilter(entity);
                }
                else if (!isCompatible && filter.Contains(entity))
                {
                    filter.RemoveEntityFromFilter(entity);
                }
            }
        }
    }
}
