/*
 * Checks Config in two ways. One test writes a Config through Serializer to a file in a fresh
 * temporary folder and reads each value back. The other feeds SetTask eleven paths, one of them
 * twice, then changes a Clone and checks that the first Config keeps its own recent list and mail
 * server.
 */
using System;
using System.IO;
using sync;
using Xunit;

namespace sync.Tests
{
    public class ConfigTests
    {
        [Fact]
        public void ConfigWrittenThroughSerializerReadsBack()
        {
            // A new folder named with a fresh GUID for each run; the finally removes it whether or
            // not an assertion failed.
            string dir = Path.Combine(Path.GetTempPath(), "synctest-" + Guid.NewGuid().ToString("N"));
            string file = Path.Combine(dir, "config.dat");
            try
            {
                Config config = new Config();
                config.SetTask("/data/second.task");
                config.MailSettings.address = "someone@example.org";
                config.MailSettings.port = 587;
                config.LogSize = 250;
                object o = config;

                Serializer.write(file, ref o);
                Config back = (Config)Serializer.read(file);

                Assert.Equal("/data/second.task", back.LastTaskList);
                Assert.Equal("someone@example.org", back.MailSettings.address);
                Assert.Equal(587, back.MailSettings.port);
                Assert.Equal(250, back.LogSize);
            }
            finally
            {
                if (Directory.Exists(dir))
                    Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void RecentTasksAreCappedWithoutRepeatsAndCloneDoesNotShareThem()
        {
            Config config = new Config();
            for (int i = 0; i < 10; i++)
                config.SetTask("/data/task" + i + ".task");
            config.SetTask("/data/task5.task");

            Assert.Equal("/data/task5.task", config.LastTaskList);
            // Eleven calls, task0 to task9 and then task5 again, leave task5 current and seven
            // recent entries, the newest of them, task9, first, with task5 itself not among them.
            Assert.Equal(7, config.RecentTasksCount);
            Assert.Equal("/data/task9.task", config[0]);
            for (int i = 0; i < config.RecentTasksCount; i++)
                Assert.NotEqual("/data/task5.task", config[i]);

            Config copy = (Config)config.Clone();
            copy.SetTask("/data/other.task");
            copy.MailSettings.server = "changed";
            Assert.Equal(7, config.RecentTasksCount);
            Assert.Equal("/data/task9.task", config[0]);
            // The default server is empty, so an empty value here shows that the copy's change did
            // not reach the original.
            Assert.Equal("", config.MailSettings.server);
        }
    }
}
