// Stand-in for XNA 4's Microsoft.Xna.Framework.Storage.StorageContainer: a plain folder on disk.
// Any failure to reach a file surfaces as IOException.
using System;
using System.IO;

namespace Microsoft.Xna.Framework.Storage
{
    /// <summary>
    /// Unlike XNA's StorageContainer, this stub offers no CreateFile, DeleteFile, GetFileNames or
    /// directory helpers.
    /// </summary>
    public sealed class StorageContainer : IDisposable
    {
        private readonly string directory;
        private bool disposed;

        internal StorageContainer(string directory)
        {
            this.directory = directory;
        }

        public bool FileExists(string file)
        {
            return File.Exists(PathOf(file));
        }

        public Stream OpenFile(string file, FileMode mode, FileAccess access)
        {
            string path = PathOf(file);
            try
            {
                if (mode != FileMode.Open && mode != FileMode.Truncate)
                    Directory.CreateDirectory(directory);
                return new FileStream(path, mode, access);
            }
            catch (UnauthorizedAccessException e)
            {
                throw new IOException(e.Message, e);
            }
        }

        public void Dispose()
        {
            disposed = true;
        }

        private string PathOf(string file)
        {
            if (disposed) throw new IOException("The storage container is closed.");
            if (string.IsNullOrEmpty(file) || Path.IsPathRooted(file) || file.Contains(".."))
                throw new IOException("Not a file name inside the container: " + file);
            return Path.Combine(directory, file);
        }
    }
}
