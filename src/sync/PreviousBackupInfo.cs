using System;
using System.Collections.Generic;

namespace sync
{
    /// <summary>
    /// The chain of an incremental task's backups, newest first: each run's index, archive and
    /// time, with the earlier ones. itemlist lists them all, oldest first, this one included.
    /// </summary>
    [Serializable]
    public class PreviousBackupInfo
    {
        [Serializable]
        public class Item
        {
            public string filename;
            public DateTime backuptime;
            public int index;

            public Item(int index, string filename, DateTime backuptime)
            {
                this.index = index;
                this.filename = filename;
                this.backuptime = backuptime;
            }
        }

        private int _index;
        private string _filename;
        private DateTime _backupdate;
        private List<Item> _itemlist;

        public PreviousBackupInfo(int index, string file, DateTime time, PreviousBackupInfo previous)
        {
            _index = index;
            _filename = file;
            _backupdate = time;
            _itemlist = previous != null ? new List<Item>(previous.itemlist) : new List<Item>();
            _itemlist.Add(new Item(index, file, time));
        }

        public int Index
        {
            get { return _index; }
        }

        public string Filename
        {
            get { return _filename; }
        }

        public DateTime BackupDate
        {
            get { return _backupdate; }
        }

        public List<Item> itemlist
        {
            get { return _itemlist; }
        }

        /// <summary>
        /// Null when no backup has that index.
        /// </summary>
        public Item GetBackupItem(int index)
        {
            return _itemlist.Find(i => i.index == index);
        }
    }
}
