/*
 * Writes files atomically and reads them with retries. Data goes first to a uniquely named
 * temporary file in the target's directory and is flushed to disk. The temporary file is then
 * swapped onto the target under a process-wide lock, and reads take the same lock, so a reader
 * never sees a half-written file. Both the swap and the read retry on sharing or access errors. On
 * any failure the temporary file is deleted and the exception is rethrown.
 */
using System;
using System.Runtime.InteropServices;
using System.IO;
using System.Threading;

namespace MonoTorrent.Client
{
    internal static class AtomicFile
    {
        const int Attempts = 20;
        /// <summary>
        /// Serializes reads against swaps only within this process.
        /// </summary>
        static readonly object Gate = new object ();

        public static void WriteAllBytes (string path, byte[] data)
        {
            Write (path, stream => {
                stream.Write (data, 0, data.Length);
            });
        }

        public static byte[] ReadAllBytes (string path)
        {
            lock (Gate)
                return Retry (() => File.ReadAllBytes (path));
        }

        /// <summary>
        /// Makes up to 20 attempts, sleeping 10, 20, … 190 ms between them, which is about 1.9 s in
        /// total. The 20th failure, or any non-busy error, propagates.
        /// </summary>
        static T Retry<T> (Func<T> action)
        {
            for (var attempt = 1; ; attempt++) {
                try {
                    return action ();
                } catch (Exception ex) when (attempt < Attempts && IsBusy (ex)) {
                    Thread.Sleep (10 * attempt);
                }
            }
        }

        static bool IsBusy (Exception ex)
        {
            if (ex is UnauthorizedAccessException)
                return true;

            if (ex is IOException ioException) {
                // The low 16 bits of HResult hold the Win32 error code.
                var error = ioException.HResult & 0xffff;
                return error == 32 || error == 33; // Win32 sharing/lock violation
            }

            return false;
        }

        internal static void Write (string path, Action<Stream> write)
        {
            var fullPath = Path.GetFullPath (path);
            var directory = Path.GetDirectoryName (fullPath);
            Directory.CreateDirectory (directory);
            // The GUID keeps concurrent writers from colliding, and the same directory keeps the
            // final move on one volume.
            var temporary = Path.Combine (directory, $"{Path.GetFileName (fullPath)}.{Guid.NewGuid ():N}.tmp");
            try {
                // CreateNew fails rather than overwriting if the name somehow exists.
                using (var stream = new FileStream (temporary, FileMode.CreateNew, FileAccess.Write, FileShare.None)) {
                    write (stream);
                    // Flushes to disk before the swap, so the target never names data that has not
                    // yet been written.
                    stream.Flush (true);
                }

                lock (Gate)
                    Retry (() => {
                        // File.Replace needs an existing destination, so a first write uses Move
                        // instead; null means no backup is kept.
                        if (File.Exists (fullPath))
                            File.Replace (temporary, fullPath, null);
                        else
                            File.Move (temporary, fullPath);
                        return true;
                    });
            } catch {
                // Delete errors are swallowed so that the original exception is what gets
                // rethrown.
                try { File.Delete (temporary); } catch { }
                throw;
            }
        }
    }
}
