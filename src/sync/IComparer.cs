/*
 * Sets defaults on a SyncNode by reference, optionally with an ExcludeFilter, with a separate root
 * variant.
 */
using System.Collections.Generic;

namespace sync
{
    public interface IComparer
    {
        void SetDefault(ref SyncNode node);
        void SetDefault(ref SyncNode node, ExcludeFilter filter);
        void SetRootDefault(ref SyncNode node);
    }
}
