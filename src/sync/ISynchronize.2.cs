/*
 * Runs a sync through Sync, with save defaulting to true, and reports progress per file, either by
 * FileInformation or by name, and as byte counts.
 */
namespace sync
{
    public interface ISynchronize
    {
        void Cancel();

        bool Sync(bool save = true);

        bool LostConnection
        {
            get;
        }

        event StatusChangeEventHandler StatusChange;
        event StatusChangeByNameEventHandler StatusChangeByName;
        event CopyStatusChangeEventHandler CopyStatusChange;

        delegate void StatusChangeEventHandler(FileInformation file, ISyncNode.SyncAction action);
        delegate void StatusChangeByNameEventHandler(string fileName, ISyncNode.SyncAction action);
        /// <summary>
        /// All three counts are long, so totals above 2 GB fit.
        /// </summary>
        delegate void CopyStatusChangeEventHandler(long bytesdone, long bytestotal, long newbytes);
    }
}
