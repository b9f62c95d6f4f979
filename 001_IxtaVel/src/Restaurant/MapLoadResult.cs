/*
 * Reports whether a map load has finished, treating a missing load result as already complete so
 * callers waiting on IsCompleted are not held up.
 */
using MapSystem;
using UnityEngine;

namespace Restaurant
{
    public class MapLoadResult
    {
        public MapLoadResult(MapSystem.ILoadResult loadResult)
        {
            m_LoadResult = loadResult;
        }

        public bool IsCompleted
        {
            get { return m_LoadResult == null || m_LoadResult.IsCompleted; }
        }

        private ILoadResult m_LoadResult;
    }
}
