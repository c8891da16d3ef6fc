/*
 * Runs tasks against a local FTP server that the FtpServer fixture starts once for the class and
 * stops afterwards. Results are checked by reading the server's home folder straight from the
 * local disk, because a remote root R lives at Home + R there. Each task test uses a GUID-named
 * folder and deletes it in finally, so tests sharing the server don't see each other's files.
 * Lower-level tests call MLST on a raw control channel and check that a wrong password is reported
 * as a login error.
 */
using System;
using System.IO;
using sync;
using Xunit;

namespace sync.Tests
{
    /// <summary>
    /// xUnit creates one instance for all of FtpTests through IClassFixture and disposes it after
    /// the class's tests. The tests log in with User and Password and find uploads under Home.
    /// </summary>
    public class FtpServer : IDisposable
    {
        public const int Port = 2121;
        public const string User = "synctest";
        public const string Password = "sync-test-password";
        public const string Home = "/tmp/sync-ftpd/home";

        public FtpServer()
        {
            Servers.Start("ftpd.sh", Port.ToString());
        }

        public void Dispose()
        {
            // The server is stopped through its pid file, kept outside Home.
            Servers.Stop("/tmp/sync-ftpd/pid");
        }
    }

    public class FtpTests : IClassFixture<FtpServer>
    {
        private static readonly DateTime Old = new DateTime(2024, 3, 1, 10, 0, 0);
        private static readonly DateTime New = new DateTime(2025, 6, 1, 12, 30, 0);

        /// <summary>
        /// type lets the theory run the same task over either connection kind; root is the remote
        /// folder the task works in.
        /// </summary>
        private static ConnectionInfo Ftp(IConnection.ConnectionType type, string root, string password)
        {
            return new ConnectionInfo("127.0.0.1", "/", FtpServer.User, password, root, type, "ftp", FtpServer.Port, null, null, null);
        }

        [Theory]
        [InlineData(IConnection.ConnectionType.FTP)]
        [InlineData(IConnection.ConnectionType.Server)]
        public void ATaskToAnFtpFolderRunsAndRunsAgainAfterAChange(IConnection.ConnectionType type)
        {
            using (Folders f = new Folders())
            {
                // Nesting "target" under a unique folder lets the finally block delete that
                // parent, which removes everything the run made.
                string root = "/sync-" + Guid.NewGuid().ToString("N") + "/target";
                string server = FtpServer.Home + root;
                try
                {
                    string left = f.Dir("left");
                    f.Write("left/a.txt", "alpha", Old);
                    f.Write("left/docs/b.txt", "bravo", New);
                    f.Write("left/docs/gone.txt", "gone soon", Old);
                    f.Dir("left/empty");
                    Task task = f.NewTask(TaskInfo.TaskMethod.OnewayMirror, left, left);
                    task.Target = Ftp(type, root, FtpServer.Password);

                    // The first run is checked for content, the preserved write time, the size of
                    // a file dated New and an empty folder created on the server.
                    Assert.True(new Analyse(ref task).db());
                    Assert.False(new Synchronize(ref task, false).Sync());
                    Assert.Equal("alpha", File.ReadAllText(server + "/a.txt"));
                    Assert.Equal(Old, File.GetLastWriteTime(server + "/a.txt"));
                    Assert.Equal(5, new FileInfo(server + "/docs/b.txt").Length);
                    Assert.True(Directory.Exists(server + "/empty"));

                    f.Write("left/a.txt", "alpha, second version", New);
                    File.Delete(Path.Combine(left, "docs", "gone.txt"));
                    Assert.True(new Analyse(ref task).db());
                    // In the second analysis the untouched b.txt is Equal and its server date
                    // reads back as New, so the time written on the first run came back exactly.
                    SyncNode b = (SyncNode)((SyncNode)task.Tree.childfolders["docs"]).childfiles["b.txt"];
                    Assert.Equal(ISyncNode.SyncState.Equal, b.DefaultState);
                    Assert.Equal(New, b.rightdate);
                    Assert.False(new Synchronize(ref task, false).Sync());

                    // The edited a.txt arrives with its new time, and the file deleted locally is
                    // removed from the server.
                    Assert.Equal("alpha, second version", File.ReadAllText(server + "/a.txt"));
                    Assert.Equal(New, File.GetLastWriteTime(server + "/a.txt"));
                    Assert.False(File.Exists(server + "/docs/gone.txt"));
                }
                finally
                {
                    if (Directory.Exists(Path.GetDirectoryName(server)))
                        Directory.Delete(Path.GetDirectoryName(server), true);
                }
            }
        }

        [Fact]
        public void ACopyBackupToANewFtpFolderCopiesEveryFile()
        {
            using (Folders f = new Folders())
            {
                string root = "/sync-" + Guid.NewGuid().ToString("N");
                string server = FtpServer.Home + root;
                try
                {
                    string left = f.Dir("left");
                    f.Write("left/a.txt", "alpha", Old);
                    f.Write("left/docs/b.txt", "bravo", Old);
                    Task task = f.NewTask(TaskInfo.TaskMethod.BackupCopy, left, left);
                    // Neither the unique folder nor "backup" exists yet, so the copy backup has to
                    // create nested folders on the server.
                    task.Target = Ftp(IConnection.ConnectionType.FTP, root + "/backup", FtpServer.Password);

                    Assert.False(Folders.Backup(ref task));
                    Assert.Equal("alpha", File.ReadAllText(server + "/backup/a.txt"));
                    Assert.Equal("bravo", File.ReadAllText(server + "/backup/docs/b.txt"));
                }
                finally
                {
                    if (Directory.Exists(server))
                        Directory.Delete(server, true);
                }
            }
        }

        [Fact]
        public void MlstGivesTheFactsOfOneFile()
        {
            // The file is written straight into the server's home folder, so MLST is tested apart
            // from any upload code.
            string name = "mlst-" + Guid.NewGuid().ToString("N") + ".txt";
            File.WriteAllText(FtpServer.Home + "/" + name, "alpha");
            try
            {
                FTPSession.ControlChannel channel = new FTPSession.ControlChannel("127.0.0.1", FtpServer.Port, FtpServer.User, FtpServer.Password);
                channel.Connect();
                channel.Login();
                string facts = channel.MLST("/" + name);
                channel.Close();

                // The facts line is checked only in parts: the type, the size of "alpha" (5) and
                // the name at its end.
                Assert.Contains("type=file;", facts);
                Assert.Contains("size=5;", facts);
                Assert.EndsWith(name, facts);
            }
            finally
            {
                File.Delete(FtpServer.Home + "/" + name);
            }
        }

        [Fact]
        public void AWrongPasswordIsALoginError()
        {
            // Getting the connection doesn't fail; only Open, which logs in, throws a
            // ConnectionException of type LoginDetails.
            IConnection connection = Ftp(IConnection.ConnectionType.FTP, "/", "not the password").GetConnection();
            ConnectionException error = Assert.Throws<ConnectionException>(() => connection.Open());
            Assert.Equal(ConnectionException.errortype.LoginDetails, error.Type);
        }
    }
}
