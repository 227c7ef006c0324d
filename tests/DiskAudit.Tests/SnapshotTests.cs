/*
 * Round-trips an audit tree through a Snapshot file and checks that malformed files are refused.
 * The save test scans a temporary folder, writes the whole computer tree, deletes the folder, and
 * then reads the figures back from the file alone, so none of them can come from a fresh scan. The
 * failure test feeds Load gzip-compressed XML with the wrong version, XML with the wrong root
 * element, and an uncompressed file, and each must end in an exception.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using Xunit;

namespace DiskAudit.Tests
{
    public class SnapshotTests
    {
        /// <summary>
        /// Finds a folder from the "/" drive down, one level at a time, as the tree expands.
        /// </summary>
        static AuditNode Find(ComputerAuditNode computer, string path)
        {
            // Walks down from the "/" drive one name at a time, so the path must use '/'
            // separators; RemoveEmptyEntries drops the empty piece before the leading slash.
            AuditNode node = computer.GetDrive("/");
            foreach (string name in path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
                node = node.Children.Cast<AuditNode>().Single(child => child.DisplayName == name);
            return node;
        }

        /// <summary>
        /// Wraps the text as UTF-8 inside gzip, so only the XML varies between the failure cases.
        /// </summary>
        static void WriteGzip(string file, string text)
        {
            using (FileStream fs = File.Create(file))
            using (GZipStream compressor = new GZipStream(fs, CompressionMode.Compress))
            {
                byte[] bytes = Encoding.UTF8.GetBytes(text);
                compressor.Write(bytes, 0, bytes.Length);
            }
        }

        [Fact]
        public void ASavedTreeOpensWithItsFiguresWithoutTheDisk()
        {
            string file = Path.GetTempFileName();
            AuditNode saved;
            using (TempFolder temp = new TempFolder())
            {
                temp.AddFile("top", 100);
                temp.AddFile(Path.Combine("sub", "inner"), 3000);
                ComputerAuditNode computer = new ComputerAuditNode();
                saved = Find(computer, temp.Path);
                // Both "sub" and the temp folder are built before saving, so the snapshot carries
                // figures for each.
                Find(computer, temp.Path + "/sub").BuildInformation();
                saved.BuildInformation();
                new Snapshot(computer).Save(file);

                // With the folder gone from disk, any figures found after Load can only come from
                // the file.
                Directory.Delete(temp.Path, true);
                AuditNode loaded = Find(new Snapshot().Load(file), temp.Path);

                Assert.Equal(saved.DisplayName, loaded.DisplayName);
                Assert.True(loaded.HasBuiltInformation);
                // "sub" is the 1 folder; top and inner are the 2 files.
                Assert.Equal(1UL, loaded.TotalFolderCount);
                Assert.Equal(2UL, loaded.TotalFileCount);
                Assert.Equal(saved.TotalFileSize, loaded.TotalFileSize);
                Assert.Equal(saved.LocalFileSize, loaded.LocalFileSize);
                DateTime time = saved.AuditDate;
                // The audit date is expected back cut to the whole minute, so 10:42:37.5 returns
                // as 10:42:00.
                Assert.Equal(time.AddTicks(-(time.Ticks % TimeSpan.TicksPerMinute)), loaded.AuditDate);
            }
            File.Delete(file);
        }

        [Fact]
        public void FilesThatAreNotSnapshotsFailToOpen()
        {
            string file = Path.GetTempFileName();
            try
            {
                WriteGzip(file, "<snapshot version=\"2\"><computer name=\"x\"><drives indexed=\"no\" /></computer></snapshot>");
                Exception error = Assert.ThrowsAny<Exception>(() => new Snapshot().Load(file));
                // A snapshot root with version 2 is refused, with a message that starts with the
                // unsupported-version text.
                Assert.StartsWith("The snapshot file is an unsupported version.", error.Message);

                WriteGzip(file, "<audit version=\"1\" />");
                error = Assert.ThrowsAny<Exception>(() => new Snapshot().Load(file));
                // A root element other than snapshot fails with the ERROR_LOADING_SNAPSHOT
                // message.
                Assert.Equal(Snapshot.ERROR_LOADING_SNAPSHOT, error.Message);

                // Plain XML that is not gzip-compressed must also fail, and any exception type is
                // accepted.
                File.WriteAllText(file, "<snapshot version=\"1\" />");
                Assert.ThrowsAny<Exception>(() => new Snapshot().Load(file));
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
