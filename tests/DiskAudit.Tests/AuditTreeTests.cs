/*
 * Exercises the audit tree against the real file system: a computer node named after the host that
 * holds a "/" drive, and directory nodes that count folders and files once BuildInformation runs.
 * Clear drops the cached figures, so the next read of a total scans the disk again. Each directory
 * test builds its tree inside its own TempFolder, which is disposed at the end, so files added by
 * one test never reach another.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using Xunit;

namespace DiskAudit.Tests
{
    public class AuditTreeTests
    {
        /// <summary>
        /// Single throws unless exactly one child has the name, so a missing or duplicated child
        /// fails the test here rather than later.
        /// </summary>
        static AuditNode Child(AuditNode node, string name)
        {
            return node.Children.Cast<AuditNode>().Single(child => child.DisplayName == name);
        }

        /// <summary>
        /// Picks the drive whose DriveName is "/"; Single fails if the computer lists none or more
        /// than one.
        /// </summary>
        static DriveAuditNode RootDrive(ComputerAuditNode computer)
        {
            return computer.Drives.Cast<DriveAuditNode>().Single(drive => drive.DriveName == "/");
        }

        [Fact]
        public void TheComputerIsNamedByTheShellAndHoldsItsDrives()
        {
            ComputerAuditNode computer = new ComputerAuditNode();
            Assert.Equal(Dns.GetHostName(), computer.DisplayName);

            DriveAuditNode drive = RootDrive(computer);
            Assert.True(drive.IsCapacityAvailable);
            Assert.Equal((ulong)new DriveInfo("/").TotalSize, drive.Capacity);

            using (TempFolder temp = new TempFolder())
            {
                AuditNode folder = new DirectoryAuditNode(new DirectoryInfo(temp.Path));
                // A folder created under the temp path is expected to resolve to the same "/"
                // drive node the computer listed.
                Assert.True(computer.GetOwnerDrive(folder) == drive);
            }
        }

        [Fact]
        public void AnalysisCountsFoldersAndFilesRoundedUpToClusters()
        {
            using (TempFolder temp = new TempFolder())
            {
                // Layout: an empty file at the top, a 1-byte file and an empty "nested" folder
                // under "a", and a 5000-byte file under "b".
                temp.AddFile("empty", 0);
                temp.AddFile(Path.Combine("a", "one"), 1);
                Directory.CreateDirectory(Path.Combine(temp.Path, "a", "nested"));
                temp.AddFile(Path.Combine("b", "big"), 5000);

                AuditNode root = new DirectoryAuditNode(new DirectoryInfo(temp.Path));
                Assert.False(root.HasBuiltInformation);
                DateTime before = DateTime.Now;
                root.BuildInformation();
                Assert.True(root.HasBuiltInformation);
                Assert.InRange(root.AuditDate, before, DateTime.Now);

                // a 1-byte file takes one whole cluster
                ulong cluster = Child(root, "a").LocalFileSize;
                // The cluster size is read back from folder "a", whose only file is 1 byte, and
                // must be a positive multiple of 512.
                Assert.True(cluster >= 512 && cluster % 512 == 0, "cluster size " + cluster);
                // Rounds 5000 up to whole clusters: with 4096-byte clusters, (5000 + 4095) / 4096
                // = 2, giving 8192.
                ulong big = (5000 + cluster - 1) / cluster * cluster;

                Assert.Equal(new[] { "a", "b" }, root.Children.Cast<AuditNode>().Select(c => c.DisplayName).OrderBy(n => n));
                // Only "empty" sits directly in the root, and at 0 bytes it takes no cluster, so
                // LocalFileSize is 0.
                Assert.Equal(1UL, root.LocalFileCount);
                Assert.Equal(0UL, root.LocalFileSize);
                Assert.Equal(1UL, Child(root, "a").TotalFolderCount);
                Assert.Equal(big, Child(root, "b").TotalFileSize);
                // The folders counted are a, a/nested and b; the root itself is not included.
                Assert.Equal(3UL, root.TotalFolderCount);
                // The files counted are empty, one and big.
                Assert.Equal(3UL, root.TotalFileCount);
                // The sum is one cluster for "one", the rounded size of "big", and nothing for
                // "empty".
                Assert.Equal(cluster + big, root.TotalFileSize);
            }
        }

        [Fact]
        public void RefreshReadsTheDiskAgain()
        {
            using (TempFolder temp = new TempFolder())
            {
                temp.AddFile("first", 10);
                AuditNode root = new DirectoryAuditNode(new DirectoryInfo(temp.Path));
                root.BuildInformation();
                Assert.Equal(1UL, root.TotalFileCount);

                temp.AddFile("second", 10);
                temp.AddFile(Path.Combine("new", "third"), 10);
                // The figures stay cached after BuildInformation, so files added on disk do not
                // show until Clear.
                Assert.Equal(1UL, root.TotalFileCount);
                root.Clear();
                Assert.False(root.HasBuiltInformation);
                // After Clear, reading a total scans again: first, second and new/third make 3
                // files, and "new" is the 1 folder.
                Assert.Equal(3UL, root.TotalFileCount);
                Assert.Equal(1UL, root.TotalFolderCount);

                // nodes that were never indexed can be cleared too
                new DirectoryAuditNode(new DirectoryInfo(temp.Path)).Clear();
            }
            // A computer node built from a name, as snapshots use, must also accept Clear.
            new ComputerAuditNode("Snapshot").Clear();

            ComputerAuditNode computer = new ComputerAuditNode();
            DriveAuditNode drive = RootDrive(computer);
            // RefreshDrives is expected to keep the existing "/" node instead of replacing it, and
            // its capacity still reads as positive.
            computer.RefreshDrives();
            Assert.True(RootDrive(computer) == drive);
            Assert.True(drive.Capacity > 0);
        }
    }
}
