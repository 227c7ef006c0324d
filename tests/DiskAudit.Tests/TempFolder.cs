using System;
using System.IO;

namespace DiskAudit.Tests
{
    /// <summary>
    /// A folder of its own under the temporary directory, removed with all it holds.
    /// </summary>
    sealed class TempFolder : IDisposable
    {
        public readonly string Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "DiskAuditTests_" + Guid.NewGuid().ToString("N"));

        public TempFolder()
        {
            Directory.CreateDirectory(Path);
        }

        /// <summary>
        /// Creates a file of the given length at a path relative to this folder, with its folders.
        /// </summary>
        public void AddFile(string name, int length)
        {
            string file = System.IO.Path.Combine(Path, name);
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(file));
            File.WriteAllBytes(file, new byte[length]);
        }

        public void Dispose()
        {
            if (Directory.Exists(Path))
                Directory.Delete(Path, true);
        }
    }
}
