using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

namespace sync
{
    /// <summary>
    /// What a task leaves out: file types (patterns such as "*.tmp"), folder names (a folder of
    /// that name anywhere in the task, with all that is in it) and read-only, hidden or system
    /// files. SetSkip marks a node that is left out as skipped on both sides; what is beneath a
    /// skipped folder is skipped too.
    /// </summary>
    [Serializable]
    public class ExcludeFilter : ICloneable
    {
        private bool _skipreadonly;
        private bool _skiphidden;
        private bool _skipsystem;
        private List<string> _files = new List<string>();
        private List<string> _folders = new List<string>();
        [NonSerialized]
        private List<Regex> _fileregex;
        [NonSerialized]
        private List<Regex> _folderregex;

        public bool SkipReadOnly
        {
            get { return _skipreadonly; }
            set { _skipreadonly = value; }
        }

        public bool SkipHidden
        {
            get { return _skiphidden; }
            set { _skiphidden = value; }
        }

        public bool SkipSystem
        {
            get { return _skipsystem; }
            set { _skipsystem = value; }
        }

        public IEnumerable<string> Files
        {
            get { return _files; }
        }

        public IEnumerable<string> Folders
        {
            get { return _folders; }
        }

        public void AddFileFilter(string filter)
        {
            _files.Add(filter);
        }

        public void AddFolderFilter(string filter)
        {
            _folders.Add(filter);
        }

        /// <summary>
        /// Compiles the patterns; SetSkip needs it after the filter is made or read back.
        /// </summary>
        public void LoadRegex()
        {
            _fileregex = _files.ConvertAll(Pattern);
            _folderregex = _folders.ConvertAll(Pattern);
        }

        private static Regex Pattern(string wildcard)
        {
            string pattern = "^" + Regex.Escape(wildcard.Trim()).Replace("\\*", ".*").Replace("\\?", ".") + "$";
            return new Regex(pattern, RegexOptions.IgnoreCase | RegexOptions.Compiled);
        }

        public void SetSkip(ref SyncNode node, bool parentLeftSkip, bool parentRightSkip)
        {
            if (_fileregex == null)
                LoadRegex();
            // What is left out is left out on both sides, also where only one side has it.
            bool excluded = (node.leftexists && Excluded(node.IsFolder, node.leftfilename, node.leftattribute))
                || (node.rightexists && Excluded(node.IsFolder, node.rightfilename, node.rightattribute));
            node.leftskip = parentLeftSkip || excluded;
            node.rightskip = parentRightSkip || excluded;
        }

        private bool Excluded(bool folder, string name, FileAttributes attributes)
        {
            if (folder)
                return _folderregex.Exists(r => r.IsMatch(name));
            if (_skipreadonly && (attributes & FileAttributes.ReadOnly) != 0)
                return true;
            if (_skiphidden && (attributes & FileAttributes.Hidden) != 0)
                return true;
            if (_skipsystem && (attributes & FileAttributes.System) != 0)
                return true;
            return _fileregex.Exists(r => r.IsMatch(name));
        }

        public object Clone()
        {
            ExcludeFilter copy = (ExcludeFilter)MemberwiseClone();
            copy._files = new List<string>(_files);
            copy._folders = new List<string>(_folders);
            copy._fileregex = null;
            copy._folderregex = null;
            return copy;
        }
    }
}
