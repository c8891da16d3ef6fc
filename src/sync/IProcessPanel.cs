/*
 * Lets a form host a task panel and drive it through Analyse or ReAnalyse, Sync and Cancel,
 * receiving progress as events keyed by the task id string. SetTask takes the Task by reference.
 */
using System.Windows.Forms;
using System.Drawing;

namespace sync
{
    public interface IProcessPanel
    {
        /// <summary>
        /// These layout members match System.Windows.Forms.Control names and types, so a Control
        /// subclass satisfies them from its base class; Visable does not match a Control member.
        /// </summary>
        Color BackColor { get; set; }
        DockStyle Dock { get; set; }
        Color ForeColor { get; set; }
        Point Location { get; set; }
        Padding Margin { get; set; }
        string Name { get; set; }
        Size Size { get; set; }
        int TabIndex { get; set; }
        bool Visable { get; set; }

        void SetTask(ref Task task);

        void ReAnalyse(bool autosync = false);
        void Analyse(bool autosync = false);
        string TaskName { get; }
        void Sync();

        bool Running { get; }
        void Cancel();

        string TaskID { get; }

        event AnalysisFinishedEventHandler AnalysisFinished;
        event SyncFinishedEventHandler SyncFinished;
        event CancelledEventHandler Cancelled;
        event SyncStartedEventHandler SyncStarted;
        event AnalysisStartedEventHandler AnalysisStarted;
        event AnalysisTransitionEventHandler AnalysisTransition;
        event SyncFileEventHandler SyncFile;
        event SyncFileByNameEventHandler SyncFileByName;

        delegate void AnalysisFinishedEventHandler(string id);
        delegate void SyncFinishedEventHandler(string id);
        /// <summary>
        /// byuser lets handlers tell a user cancel apart from other cancels.
        /// </summary>
        delegate void CancelledEventHandler(string id, bool byuser);
        delegate void SyncStartedEventHandler(string id);
        delegate void AnalysisStartedEventHandler(string id);
        delegate void AnalysisTransitionEventHandler(string id);
        /// <summary>
        /// SyncFile passes the FileInformation, while SyncFileByName passes only a name; both pass
        /// the ISyncNode.SyncAction.
        /// </summary>
        delegate void SyncFileEventHandler(FileInformation file, ISyncNode.SyncAction action);
        delegate void SyncFileByNameEventHandler(string file, ISyncNode.SyncAction action);
    }
}
