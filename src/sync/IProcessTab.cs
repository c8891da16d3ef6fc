/*
 * Read-only view of one tab running a task, identified by TaskID, with Kill to stop it and events
 * that relay analysis and sync stages by id.
 */
namespace sync
{
    public interface IProcessTab
    {
        string TaskID { get; }
        bool Cancelled { get; }
        bool Scheduled { get; }
        bool RealTime { get; }
        bool RunAll { get; }

        void Kill();

        event AnalysisFinishedEventHandler AnalysisFinished;
        event SyncFinishedEventHandler SyncFinished;
        event TaskCancelledEventHandler TaskCancelled;
        event SyncStartedEventHandler SyncStarted;
        event AnalysisTransitionEventHandler AnalysisTransition;
        event AnalysisStartedEventHandler AnalysisStarted;

        delegate void AnalysisFinishedEventHandler(string id);
        delegate void AnalysisStartedEventHandler(string id);
        delegate void AnalysisTransitionEventHandler(string id);
        delegate void SyncFinishedEventHandler(string id);
        delegate void SyncStartedEventHandler(string id);
        /// <summary>
        /// byuser tells handlers whether the user cancelled, while every other handler gets only
        /// the task id.
        /// </summary>
        delegate void TaskCancelledEventHandler(string id, bool byuser);
    }
}
