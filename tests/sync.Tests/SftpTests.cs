/*
 * Runs one-way mirror tasks against a local SSH server and reads the results straight from that
 * server's home folder on this machine's disk. An xUnit class fixture starts the server once for
 * the test class and stops it afterwards. One test syncs a small tree, changes it and syncs again,
 * switching from password to key login between the runs. A second test checks that a bad password
 * ends in a login error.
 */
using System;
using System.Collections.Generic;
using System.IO;
using sync;
using Xunit;

namespace sync.Tests
{
    /// <summary>
    /// xUnit builds one instance before the first test of each class that uses it as a fixture and
    /// disposes it after the last, so the server script runs once per class and its pid file is
    /// used to stop it.
    /// </summary>
    public class SshServer : IDisposable
    {
        public const int Port = 2222;
        public const string User = "synctest";
        public const string Password = "sync-test-password";
        public const string Home = "/home/synctest";
        public const string Key = "/tmp/sync-sshd/user_key";

        public SshServer()
        {
            Servers.Start("sshd.sh", Port.ToString());
        }

        public void Dispose()
        {
            Servers.Stop("/tmp/sync-sshd/sshd.pid");
        }
    }

    public class SftpTests : IClassFixture<SshServer>
    {
        private static readonly DateTime Old = new DateTime(2024, 3, 1, 10, 0, 0);
        private static readonly DateTime New = new DateTime(2025, 6, 1, 12, 30, 0);

        private static ConnectionInfo Sftp(string root, string password, string key = null)
        {
            // Only the root and the credentials vary between calls; passing a key with a null
            // password makes the connection log in by key.
            return new ConnectionInfo("127.0.0.1", "/", SshServer.User, password, root, IConnection.ConnectionType.SFTP, "sftp", SshServer.Port, key, null, null);
        }

        [Fact]
        public void ATaskToAnSftpFolderRunsAndRunsAgainAfterAChange()
        {
            using (Folders f = new Folders())
            {
                // A new random top folder per run keeps runs from seeing each other's files, and
                // the server path is the same folder seen through the user's home on the local
                // disk.
                string root = "/sync-" + Guid.NewGuid().ToString("N") + "/target";
                string server = SshServer.Home + root;
                try
                {
                    string left = f.Dir("left");
                    f.Write("left/a.txt", "alpha", Old);
                    f.Write("left/docs/b.txt", "bravo", New);
                    f.Write("left/docs/gone.txt", "gone soon", Old);
                    Task task = f.NewTask(TaskInfo.TaskMethod.OnewayMirror, left, left);
                    task.Target = Sftp(root, SshServer.Password);

                    Assert.True(new Analyse(ref task).db());
                    Assert.False(new Synchronize(ref task, false).Sync());
                    Assert.Equal("alpha", File.ReadAllText(server + "/a.txt"));
                    Assert.Equal("bravo", File.ReadAllText(server + "/docs/b.txt"));
                    // The server's clock is measured against this one with a probe file, to the second.
                    Assert.InRange(File.GetLastWriteTime(server + "/docs/b.txt"), New.AddSeconds(-2), New.AddSeconds(2));

                    f.Write("left/a.txt", "alpha, second version", New);
                    File.Delete(Path.Combine(left, "docs", "gone.txt"));
                    // Logging in by key for the second analysis shows that the tree saved by the
                    // first run is still matched when the login method changes.
                    task.Target = Sftp(root, null, SshServer.Key);
                    Assert.True(new Analyse(ref task).db());
                    // b.txt was not touched between runs, so analysis must find both sides alike
                    // and leave it alone.
                    Assert.Equal(ISyncNode.SyncState.Equal, ((SyncNode)((SyncNode)task.Tree.childfolders["docs"]).childfiles["b.txt"]).DefaultState);
                    Assert.False(new Synchronize(ref task, false).Sync());

                    Assert.Equal("alpha, second version", File.ReadAllText(server + "/a.txt"));
                    // The file deleted on the left must be removed from the server by the mirror.
                    Assert.False(File.Exists(server + "/docs/gone.txt"));
                    Assert.Equal("bravo", File.ReadAllText(server + "/docs/b.txt"));
                }
                finally
                {
                    // Deleting the parent of the target removes the whole random top folder, even
                    // when an assertion fails.
                    Directory.Delete(Path.GetDirectoryName(server), true);
                }
            }
        }

        [Fact]
        public void AWrongPasswordIsALoginError()
        {
            // The root is "/" here because the login fails before any folder is used.
            IConnection connection = Sftp("/", "not the password").GetConnection();
            ConnectionException error = Assert.Throws<ConnectionException>(() => connection.Open());
            Assert.Equal(ConnectionException.errortype.LoginDetails, error.Type);
        }
    }
}
