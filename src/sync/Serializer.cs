using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace sync
{
    /// <summary>
    /// Reads and writes tasks, task lists and backup states as binary-formatted files.
    /// </summary>
    public static class Serializer
    {
        public static object read(string path)
        {
            using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                return new BinaryFormatter().Deserialize(fs);
            }
        }

        /// <summary>
        /// The folder is created when missing.
        /// </summary>
        public static void write(string path, ref object o)
        {
            FileInfo fi = new FileInfo(path);
            if (!fi.Directory.Exists)
                fi.Directory.Create();
            using (FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write))
            {
                new BinaryFormatter().Serialize(fs, o);
            }
        }
    }
}
