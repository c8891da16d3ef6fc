/*
 * Holds one set of sync settings (several on/off flags, a buffer size and a rule for conflicts) as
 * a serializable, cloneable object. The constructor's optional parameters supply the defaults,
 * each property reads or writes its backing field unchecked, and Clone builds a new instance by
 * passing every property back through the constructor.
 */
using System;

namespace sync {
    [Serializable]
    public class AdvancedOptions : ICloneable {
        /// <summary>
        /// Each member has an explicit number, so reordering members does not change the values
        /// they are stored or compared as.
        /// </summary>
        public enum ConflictAction {
            Skip=0,
            CopyToSource=1,
            CopyToTarget=2,
            OverwriteOldest=3
        }

        /// <summary>
        /// Serialization marked by [Serializable] works on these private fields, so renaming one
        /// changes the serialized form.
        /// </summary>
        private bool _saveprevious;
        private bool _safecopy;
        private bool _estimatediskspace;
        private bool _copylockedfiles;
        private bool _reconnect;
        private bool _casesensitive;
        private int _buffersize;
        private ConflictAction _conflictaction;
        private bool _rememberSelection;

        /// <summary>
        /// Calling with no arguments gives every flag true except casesensitive and
        /// rememberSelection, a buffersize of 64 and Skip; note rememberSelection comes before
        /// buffersize here, unlike the field order.
        /// </summary>
        public AdvancedOptions(bool saveprevious=true, bool safecopy=true, bool estimatediskspace=true, bool copylockedfiles=true, bool reconnect=true, bool casesensitive=false, bool rememberSelection=false, int buffersize=64, ConflictAction conflictaction=ConflictAction.Skip) {
            this._saveprevious = saveprevious;
            this._safecopy = safecopy;
            this._estimatediskspace = estimatediskspace;
            this._copylockedfiles = copylockedfiles;
            this._reconnect = reconnect;
            this._casesensitive = casesensitive;
            this._buffersize = buffersize;
            this._conflictaction = conflictaction;
            this._rememberSelection = rememberSelection;
        }

        public bool SavePrevious {
            get { return _saveprevious; }
            set { _saveprevious = value; }
        }

        public bool RememberSelection {
            get { return _rememberSelection; }
            set { _rememberSelection = value; }
        }

        // Use safe copy method instead of overwriting
        public bool SafeCopy {
            get { return _safecopy; }
            set { _safecopy = value; }
        }

        // Check available disk space before performing sync
        public bool EstimateDiskSpace {
            get { return _estimatediskspace; }
            set { _estimatediskspace = value; }
        }

        // Locked files are copied through snapshot
        public bool CopyLockedFiles {
            get { return _copylockedfiles; }
            set { _copylockedfiles = value; }
        }

        // For FTP: disconnect when done, and reconnect
        public bool Reconnect {
            get { return _reconnect; }
            set { _reconnect = value; }
        }

        public bool CaseSensitive {
            get { return _casesensitive; }
            set { _casesensitive = value; }
        }

        // Determines speed of file copying
        public int BufferSize {
            get { return _buffersize; }
            set { _buffersize = value; }
        }

        public ConflictAction OnConflict {
            get { return _conflictaction; }
            set { _conflictaction = value; }
        }

        /// <summary>
        /// Arguments are positional and mostly bool, so they must follow the constructor's
        /// parameter order exactly; a swapped pair would still compile.
        /// </summary>
        public object Clone() {
            return new AdvancedOptions(this.SavePrevious,this.SafeCopy, this.EstimateDiskSpace, this.CopyLockedFiles, this.Reconnect, this.CaseSensitive, this.RememberSelection, this.BufferSize, this.OnConflict);
        }
    }
}
