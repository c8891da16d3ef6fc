using System;
using System.Collections.Generic;

namespace sync
{
    /// <summary>
    /// What an incremental backup holds: for each file and folder of the source, by its name,
    /// the index of the backup archive that has its latest copy. Kept in each archive under the
    /// statefilename setting.
    /// </summary>
    [Serializable]
    public class BackupState
    {
        private string _name;
        private int _index;
        private Dictionary<string, BackupState> _folders = new Dictionary<string, BackupState>();
        private Dictionary<string, BackupState> _files = new Dictionary<string, BackupState>();

        public BackupState(ref ISyncNode node, int index)
        {
            // A source's folder in a task of several sources shows as "(i) name", the name its
            // state is looked up by; every other node shows its own name.
            _name = node.displayname;
            _index = index;
        }

        public int Index
        {
            get { return _index; }
        }

        public string Name
        {
            get { return _name; }
        }

        public IEnumerable<BackupState> Folders
        {
            get { return _folders.Values; }
        }

        public IEnumerable<BackupState> Files
        {
            get { return _files.Values; }
        }

        /// <summary>
        /// Null when there is no folder of that name.
        /// </summary>
        public BackupState GetFolder(string name)
        {
            BackupState state;
            return _folders.TryGetValue(name, out state) ? state : null;
        }

        public BackupState GetFile(string name)
        {
            BackupState state;
            return _files.TryGetValue(name, out state) ? state : null;
        }

        public void AddFolder(BackupState folder)
        {
            _folders[folder._name] = folder;
        }

        public void AddFile(BackupState file)
        {
            _files[file._name] = file;
        }
    }
}
