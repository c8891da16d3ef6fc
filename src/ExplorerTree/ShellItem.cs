using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace ExplorerTree
{
    /// <summary>
    /// One entry of the folder tree: the Computer or Network root, a drive, a folder or a file.
    /// Paths are in the program's form, with "\" between folders; on Unix "/home/me" is
    /// "\home\me", which Mono's MONO_IOMAP maps back.
    /// </summary>
    public class ShellItem
    {
        public enum RootView { Computer, Network }

        public string DisplayName { get; private set; }
        public string Path { get; private set; }
        public int IconIndex { get; private set; }
        public bool IsFolder { get; private set; }
        public bool HasSubFolder { get; private set; }

        private RootView? _root;

        /// <summary>Image indices of the list that SystemImageList gives the tree.</summary>
        internal const int ComputerIcon = 0, DriveIcon = 1, FolderIcon = 2, FileIcon = 3, NetworkIcon = 4;

        private static bool Unix { get { return System.IO.Path.DirectorySeparatorChar == '/'; } }

        public static ShellItem GetShellItem(RootView view)
        {
            return new ShellItem
            {
                _root = view,
                DisplayName = view == RootView.Computer ? "Computer" : "Network",
                Path = "",
                IconIndex = view == RootView.Computer ? ComputerIcon : NetworkIcon,
                IsFolder = true,
                HasSubFolder = view == RootView.Computer,
            };
        }

        private static string ToNative(string path) { return Unix ? path.Replace('\\', '/') : path; }
        private static string FromNative(string path) { return Unix ? path.Replace('/', '\\') : path; }

        private static ShellItem Entry(string native, string name, bool folder, int icon)
        {
            bool sub = false;
            if (folder)
            {
                try { sub = Directory.EnumerateFileSystemEntries(native).Any(); }
                catch (Exception) { }
            }
            return new ShellItem { DisplayName = name, Path = FromNative(native), IsFolder = folder, HasSubFolder = sub, IconIndex = icon };
        }

        /// <summary>
        /// The drives under Computer (on Unix, "/" and the mounted volumes), the folders of a
        /// folder, and its files too when includeFiles. Network lists nothing.
        /// </summary>
        public ArrayList GetSubFolders(bool includeFiles)
        {
            var items = new ArrayList();
            if (_root == RootView.Network) return items;
            if (_root == RootView.Computer)
            {
                foreach (DriveInfo drive in DriveInfo.GetDrives())
                {
                    string name = drive.Name;
                    bool volume = drive.DriveType == DriveType.Fixed || drive.DriveType == DriveType.Removable || drive.DriveType == DriveType.Network;
                    if (Unix && name != "/" && (!volume || name.StartsWith("/proc") || name.StartsWith("/sys") || name.StartsWith("/dev") || name.StartsWith("/etc") || name.StartsWith("/run") && !name.StartsWith("/run/media")))
                        continue;
                    if (!drive.IsReady) continue;
                    items.Add(Entry(name, name, true, DriveIcon));
                }
                return items;
            }
            string folder = ToNative(Path);
            foreach (string dir in Directory.GetDirectories(folder).OrderBy(d => d, StringComparer.OrdinalIgnoreCase))
                items.Add(Entry(dir, System.IO.Path.GetFileName(dir), true, FolderIcon));
            if (includeFiles)
                foreach (string file in Directory.GetFiles(folder).OrderBy(f => f, StringComparer.OrdinalIgnoreCase))
                    items.Add(Entry(file, System.IO.Path.GetFileName(file), false, FileIcon));
            return items;
        }
    }

    /// <summary>
    /// Gives a tree view the images that ShellItem.IconIndex points at. Windows' own icon list is
    /// not there, so each entry is the library's icon resource.
    /// </summary>
    public static class SystemImageList
    {
        public static void SetTVImageList(IntPtr handle)
        {
            if (!(Control.FromHandle(handle) is TreeView tree)) return;
            var images = new ImageList { ColorDepth = ColorDepth.Depth32Bit };
            for (int i = 0; i <= ShellItem.NetworkIcon; i++)
                images.Images.Add(My.Resources.Resources.search);
            tree.ImageList = images;
        }
    }
}
