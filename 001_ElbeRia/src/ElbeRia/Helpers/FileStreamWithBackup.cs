using System.IO;

namespace ElbeRia.Helpers
{
    /// <summary>
    /// A write stream that, once the file has reached maxLength, moves its content to numbered
    /// backups (path.1 the newest, up to path.backupCount) and starts the file again empty.
    /// </summary>
    public class FileStreamWithBackup : FileStream
    {
        private readonly long maxLength;
        private readonly int backupCount;
        private readonly string path;

        public FileStreamWithBackup(string path, long maxLength, int backupCount, FileMode mode)
            : base(path, mode == FileMode.Append ? FileMode.OpenOrCreate : mode, FileAccess.Write, FileShare.ReadWrite)
        {
            this.path = path;
            this.maxLength = maxLength;
            this.backupCount = backupCount;
            // Opened as OpenOrCreate and placed at the end, since an Append stream can't be
            // truncated when it rolls.
            if (mode == FileMode.Append)
                Seek(0, SeekOrigin.End);
        }

        public override void Write(byte[] array, int offset, int count)
        {
            if (Length >= maxLength)
                Roll();
            base.Write(array, offset, count);
        }

        private void Roll()
        {
            base.Flush();
            if (backupCount > 0)
            {
                for (int i = backupCount - 1; i >= 1; i--)
                {
                    if (File.Exists(path + "." + i))
                    {
                        File.Delete(path + "." + (i + 1));
                        File.Move(path + "." + i, path + "." + (i + 1));
                    }
                }
                File.Copy(path, path + ".1", true);
            }
            SetLength(0);
        }
    }
}
