/*
 * Runs a one-way mirror of two files to a target connection and checks where they land. MirrorTo
 * lays out the source and swaps the task's target for the given connection. It then analyses and
 * syncs, and reads the files from the folder that connection is expected to reach. One test uses a
 * network connection with a user name, rooted at a local folder. Another uses a mobile connection
 * whose storage is the folder named by SYNC_MOBILE_DEVICE, and the last opens a mobile connection
 * with that variable unset.
 */
using System;
using System.IO;
using sync;
using Xunit;

namespace sync.Tests
{
    public class DeviceTests
    {
        private static readonly DateTime Old = new DateTime(2024, 3, 1, 10, 0, 0);

        private static void MirrorTo(Folders f, ConnectionInfo target, string storage)
        {
            string left = f.Dir("left");
            f.Write("left/a.txt", "alpha", Old);
            f.Write("left/docs/b.txt", "bravo", Old);
            // Both sides start as the left folder and only the target is then replaced, so the
            // files can reach storage only through the connection.
            Task task = f.NewTask(TaskInfo.TaskMethod.OnewayMirror, left, left);
            task.Target = target;

            Assert.True(new Analyse(ref task).db());
            Assert.False(new Synchronize(ref task, false).Sync());

            Assert.Equal("alpha", File.ReadAllText(Path.Combine(storage, "a.txt")));
            Assert.Equal("bravo", File.ReadAllText(Path.Combine(storage, "docs", "b.txt")));
            // The device's clock is measured against this one with a probe file, to the second.
            Assert.InRange(File.GetLastWriteTime(Path.Combine(storage, "docs", "b.txt")), Old.AddSeconds(-2), Old.AddSeconds(2));
        }

        [Fact]
        public void ATaskRunsToAMountedShareWithAUserName()
        {
            using (Folders f = new Folders())
            {
                string share = f.Dir("share");
                // The connection's path \backup under the share makes share/backup the storage
                // folder that is read back.
                MirrorTo(f, new ConnectionInfo(share, "\\", "someone", "secret", "\\backup", IConnection.ConnectionType.Network, "share", 0, "WORKGROUP", null, null), Path.Combine(share, "backup"));
            }
        }

        [Fact]
        public void ATaskRunsToTheMobileDevicesStorage()
        {
            using (Folders f = new Folders())
            {
                string device = f.Dir("device");
                Environment.SetEnvironmentVariable("SYNC_MOBILE_DEVICE", device);
                try
                {
                    MirrorTo(f, new ConnectionInfo("", "\\", "", "", "\\My Documents", IConnection.ConnectionType.Mobile, "device", 0, null, null, null), Path.Combine(device, "My Documents"));
                }
                finally
                {
                    // Unset again so that the no-device test finds no mobile storage.
                    Environment.SetEnvironmentVariable("SYNC_MOBILE_DEVICE", null);
                }
            }
        }

        [Fact]
        public void WithoutADeviceTheMobileConnectionIsAHostError()
        {
            IConnection connection = new ConnectionInfo("", "\\", "", "", "\\My Documents", IConnection.ConnectionType.Mobile, "device", 0, null, null, null).GetConnection();
            ConnectionException error = Assert.Throws<ConnectionException>(() => connection.Open());
            Assert.Equal(ConnectionException.errortype.Host, error.Type);
        }
    }
}
