/*
 * Describes one compared entry with a left and a right side, each with a name, path, size, date,
 * existence flag, attributes and skip flag. Folder nodes carry child files and child folders in
 * two separate SyncNodeList values.
 */
using System;
using System.IO;

namespace sync
{
    public interface ISyncNode
    {
        enum SyncState
        {
            MoveLeft,
            MoveRight,
            DeleteLeft,
            DeleteRight,
            Skip,
            Equal,
            Conflict,
            Done,
            MovingLeft,
            MovingRight,
            Unknown,
            Recommended,
            MarkDone,
            Working,
            Deleting
        }
        /// <summary>
        /// SyncAction, not SyncState, is the type of the action property and of the action passed
        /// in the panel and synchronizer file events.
        /// </summary>
        enum SyncAction
        {
            MoveLeft,
            MoveRight,
            DeleteLeft,
            DeleteRight,
            Done,
            Conflict,
            MakeVSS,
            ErrorVSS
        }
        String displayname { get; set; }

        string leftfilename { get; }

        string leftfullname { get; }

        string leftpathname { get; }

        string rightfilename { get; }

        string rightfullname { get; }

        string rightpathname { get; }

        SyncAction action { get; set; }

        bool synced { get; set; }

        /// <summary>
        /// IndexerName makes the member name of this indexer leftsize instead of Item; updateparent
        /// defaults to false.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("leftsize")]
        long this[bool updateparent = false] { get; set; }

        /// <summary>
        /// The right side's size, read and written like the leftsize indexer.
        /// </summary>
        long get_rightsize(bool updateparent);

        /// <summary>
        /// C# allows no second indexer with the same bool parameter, so the right size uses a get
        /// and set method pair.
        /// </summary>
        void set_rightsize(bool updateparent, long value);

        DateTime leftdate { get; set; }

        DateTime rightdate { get; set; }

        bool leftexists { get; set; }

        bool rightexists { get; set; }

        FileAttributes leftattribute { get; set; }

        FileAttributes rightattribute { get; set; }

        bool IsFolder { get; }

        SyncNodeList childfiles { get; }

        SyncNodeList childfolders { get; }      

        bool leftskip { get; set; }

        bool rightskip { get; set; }

        bool remember { get; set; }
    }
}
