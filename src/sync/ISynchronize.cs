/*
 * Declares the contract for a synchronisation run: events for per-node status, named status labels
 * and byte-level copy progress, a Sync method that performs the run, and Cancel to stop it.
 */
using Microsoft.VisualBasic;
using System;

namespace sync
{
	public interface ISynchronize
	{

		// Event declarations
		event StatusChangeEventHandler StatusChange;
		event StatusChangeByNameEventHandler StatusChangeByName;
		event CopyStatusChangeEventHandler CopyStatusChange;
		// Delegate declarations
		public delegate void CopyStatusChangeEventHandler(long processedbytes, long totalbytes, long chunkbytes);
		public delegate void StatusChangeByNameEventHandler(string name, ISyncNode node, System.Windows.Forms.ToolStripStatusLabel state);
		public delegate void StatusChangeEventHandler(ISyncNode node, ISyncNode.SyncAction action);

		bool Sync(bool save = true);

		void Cancel();

	}
}
