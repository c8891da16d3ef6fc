using System;
using System.Collections.Generic;
using System.IO;
using sync;

namespace sync.Tests
{
    /// <summary>
    /// A temporary folder for one test, removed at the end, with helpers to lay out files.
    /// </summary>
    public sealed class Folders : IDisposable
    {
        public readonly string Root = Path.Combine(Path.GetTempPath(), "synctest-" + Guid.NewGuid().ToString("N"));

        public Folders()
        {
            Directory.CreateDirectory(Root);
        }

        public string Dir(string name)
        {
            string path = Path.Combine(Root, name);
            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>
        /// Writes a file under the test folder; the path uses "/" and its folders are created.
        /// </summary>
        public string Write(string relative, string content, DateTime? time = null)
        {
            string path = Path.Combine(Root, relative);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, content);
            if (time.HasValue)
                File.SetLastWriteTime(path, time.Value);
            return path;
        }

        public static ConnectionInfo Local(string folder)
        {
            return new ConnectionInfo(folder, "\\", "", "", "", IConnection.ConnectionType.Local, folder, 0, null, null, null);
        }

        /// <summary>
        /// A task of the given method from a local folder to another.
        /// </summary>
        public Task NewTask(TaskInfo.TaskMethod method, string left, string right, AdvancedOptions options = null)
        {
            TaskInfo info = new TaskInfo();
            info.Name = "test";
            info.TaskID = Guid.NewGuid().ToString("N");
            info.MethodType = method;
            info.SourceList = new List<ConnectionInfo> { Local(left) };
            info.Target = Local(right);
            info.AdvancedOptions = options ?? new AdvancedOptions(false, false, false, false, false);
            info.TaskFile = Path.Combine(Root, info.TaskID + ".task");
            return new Task(ref info);
        }

        /// <summary>
        /// Backs the task up with the engine BackupPanel picks for its method, after analysing
        /// the sources and making the given change; true when the run had errors.
        /// </summary>
        public static bool Backup(ref Task task, Action afterAnalysis = null)
        {
            Xunit.Assert.True(new BackupAnalyse(ref task).Analyse());
            afterAnalysis?.Invoke();
            ISynchronize engine;
            if (task.MethodType == TaskInfo.TaskMethod.BackupCopy)
                engine = new BackupSynchronize(ref task, false);
            else if (task.MethodType == TaskInfo.TaskMethod.BackupIncremental)
                engine = new IncrementalSynchronize(ref task, false);
            else
                engine = new ZipSynchronize(ref task, false);
            return engine.Sync(true);
        }

        public void Dispose()
        {
            try
            {
                Directory.Delete(Root, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
