/*
 * Maps one file of a piece-based download onto its range of pieces and keeps a background loop
 * that reprioritises pieces so a sliding window of bufferPieceCount pieces, starting at the
 * current read position, is fetched first. The constructor works out the piece geometry and window
 * size, then starts PrioritizePieces on a pool task. SetStreamRequest moves the read position that
 * the loop picks up on its next pass. pieceStates is refilled only by that loop and is read from
 * other threads by GetDownloadedBytes and EnsureBeginStatus. The token or RequestCancel sets
 * IsCancellationRequested, which ends both polling loops.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Zensatec.Download;
using uMGoa9Y1aEMSkX0REN;

namespace SegmentedDownload
{
    internal class SegmentedStreamer : IStreamer
    {
        private readonly nint torrentHandle;

        private readonly int fileIndex;

        /// <summary>
        /// Byte position inside this file that the priority loop centres its window on; it is
        /// written by SetStreamRequest and read by the background loop.
        /// </summary>
        private long streamRequest;

        private int pieceLength;

        private int pieceCount;

        /// <summary>
        /// One byte per piece of the whole download, not just this file; a nonzero byte is treated
        /// as a downloaded piece. It stays all zero until the loop's first refresh.
        /// </summary>
        private byte[] pieceStates;

        /// <summary>
        /// Size of the high-priority window in pieces.
        /// </summary>
        private int bufferPieceCount;

        /// <summary>
        /// Start of this file in the download's continuous byte space, so file position plus
        /// fileOffset, divided by pieceLength, gives a piece index.
        /// </summary>
        private long fileOffset;

        private int firstPiece;

        private int lastPiece;

        public string FilePath { get; private set; }

        public long TotalLength { get; private set; }

        public string Hash { get; private set; }

        public bool IsCancellationRequested { get; private set; }

        public SegmentedStreamer(nint torrentHandle, int fileIndex, CancellationToken cancellationToken, string hash)
        {
            string filePath = default;
            ulong nextFileOffset = default;
            this.torrentHandle = torrentHandle;
            this.fileIndex = fileIndex;
            // If the token is already cancelled, Register runs the callback at once, so the flag
            // is set before any loop starts.
            cancellationToken.Register(() => { IsCancellationRequested = true; });
            Hash = hash;
            fileOffset = (long)NativeFileApi.CVLkXvyw8j(this.torrentHandle, this.fileIndex);
            pieceLength = (int)NativeFileApi.ahIB8slOfM(torrentHandle);
            pieceCount = NativeFileApi.EMyBP5XyJC(torrentHandle);
            // Example: fileOffset 10,000,000 with 1,048,576-byte pieces gives firstPiece 9.
            firstPiece = (int)(fileOffset / pieceLength);
            if (this.fileIndex == NativeFileApi.vieBKj1k28(this.torrentHandle) - 1)
            {
                lastPiece = pieceCount - 1;
            }
            else
            {
                nextFileOffset = NativeFileApi.CVLkXvyw8j(this.torrentHandle, this.fileIndex + 1);
                // The byte just before the next file marks this file's end. Example: next offset
                // 20,971,520 gives (20,971,519 / 1,048,576) = piece 19.
                lastPiece = (int)((nextFileOffset - 1) / (ulong)(long)pieceLength);
            }

            pieceStates = new byte[pieceCount];
            // Pieces up to 512 KiB get a 4 MiB window (256 KiB gives 16 pieces, 512 KiB gives 8).
            // Pieces under 2 MiB get 8, and larger ones get 6.
            if (pieceLength <= 512 * 1024)
            {
                bufferPieceCount = (4 * 1024 * 1024) / pieceLength;
            }
            else if (pieceLength < 2 * 1024 * 1024)
            {
                bufferPieceCount = 8;
            }
            else
            {
                bufferPieceCount = 6;
            }

            NativeFileApi.eXbkapWKuE(this.torrentHandle, this.fileIndex, out filePath, true);
            FilePath = filePath;
            TotalLength = (long)NativeFileApi.h8iBmVeM7I(this.torrentHandle, this.fileIndex);
            // Sets the position to 0 before the loop starts, so PrioritizePieces reads an equal
            // lastRequest and takes its no-seek branch first.
            SetStreamRequest(0);
            Task.Run(() =>
            {
                PrioritizePieces();
            });
        }

        /// <summary>
        /// Polls every 500 ms, passing the cast wYlBnBbOeI value to reportSpeed, until the file's
        /// first piece is marked. It returns at once on success; tA7BTy1pGY runs only when the loop
        /// ends through cancellation.
        /// </summary>
        public Task EnsureBeginStatus(Action<int> reportSpeed)
        {
            return Task.Run(() =>
            {
                while (!IsCancellationRequested)
                {
                    if (pieceStates.Length >= firstPiece && pieceStates[firstPiece] != 0)
                    {
                        return;
                    }

                    var speed = (int)NativeFileApi.wYlBnBbOeI(torrentHandle);
                    reportSpeed(speed);
                    Thread.Sleep(500);
                }

                NativeFileApi.tA7BTy1pGY(torrentHandle);
            });
        }

        public void SetStreamRequest(long a)
        {
            streamRequest = a;
        }

        /// <summary>
        /// Counts contiguous downloaded pieces from the piece holding position, then subtracts the
        /// part of the first piece that lies before position. Example: pieceLength 1000, fileOffset
        /// 2500, position 300 gives byte 2800, piece 2, offset 800. With pieces 2 and 3 present,
        /// the result is 2000 − 800 = 1200. With piece 2 missing, it is 0.
        /// </summary>
        public long GetDownloadedBytes(long position)
        {
            position = fileOffset + position;
            long startPiece = position / pieceLength;
            long offsetInPiece = position % pieceLength;
            int downloadedPieces = 0;
            for (long piece = startPiece; piece < pieceCount; piece++)
            {
                if (pieceStates[piece] == 0)
                {
                    break;
                }

                downloadedPieces++;
            }

            long downloadedBytes = (long)pieceLength * downloadedPieces;
            if (downloadedBytes > offsetInPiece)
            {
                return downloadedBytes - offsetInPiece;
            }
            else
            {
                return 0;
            }
        }

        private void PrioritizePieces()
        {
            long lastRequest = streamRequest;
            int currentPiece = firstPiece;
            int lastDownloadedCount = 0;
            bool afterSeek = true;
            int downloadedCount;

            // Initial pass: from firstPiece through firstPiece + bufferPieceCount/2, capped at
            // lastPiece, pieces get Fast and all others Normal. For example, firstPiece 9 and
            // window 8 give pieces 9 to 13.
            for (int piece = 0; piece < pieceCount; piece++)
            {
                if (piece < firstPiece || piece > Math.Min(firstPiece + bufferPieceCount / 2, lastPiece))
                {
                    NativeFileApi.eVnkGcB3dw(torrentHandle, piece, NativeFileApi.BlockAccess.Normal, false);
                }
                else
                {
                    NativeFileApi.eVnkGcB3dw(torrentHandle, piece, NativeFileApi.BlockAccess.Fast, false);
                }
            }

            NativeFileApi.qAokfusrQX(torrentHandle);
            NativeFileApi.LV1BULDQ38(torrentHandle);

            while (!IsCancellationRequested)
            {
                // A seek moves the window to the piece under the new position and re-enters the
                // after-seek mode.
                if (lastRequest != streamRequest)
                {
                    currentPiece = (int)((streamRequest + fileOffset) / pieceLength);
                    lastRequest = streamRequest;
                    afterSeek = true;
                }
                else
                {
                    NativeFileApi.IxSk4bVI6k(torrentHandle, pieceStates, pieceStates.Length, out downloadedCount);
                    // With no new pieces since the last pass, the loop sleeps and skips
                    // reprioritising.
                    if (downloadedCount == lastDownloadedCount)
                    {
                        Thread.Sleep(500);
                        continue;
                    }

                    lastDownloadedCount = downloadedCount;
                    // After-seek mode ends at the first pass that sees new pieces, unless the
                    // window sits at piece 0.
                    if (currentPiece != 0)
                    {
                        afterSeek = false;
                    }
                }

                for (int piece = 0; piece < currentPiece; piece++)
                {
                    NativeFileApi.eVnkGcB3dw(torrentHandle, piece, NativeFileApi.BlockAccess.Normal, false);
                }

                for (int piece = lastPiece + 1; piece < pieceStates.Length; piece++)
                {
                    NativeFileApi.eVnkGcB3dw(torrentHandle, piece, NativeFileApi.BlockAccess.Normal, false);
                }

                for (int piece = currentPiece + bufferPieceCount; piece < lastPiece + 1; piece++)
                {
                    NativeFileApi.eVnkGcB3dw(torrentHandle, piece, NativeFileApi.BlockAccess.Normal, false);
                }

                int downloadedInBuffer = 0;
                // Missing window pieces get Fast in normal mode. Right after a seek, the first
                // half of the window gets Fastest and the second half Normal, so playback at the
                // new position can start sooner.
                for (int piece = currentPiece; piece < currentPiece + bufferPieceCount && piece <= lastPiece; piece++)
                {
                    if (pieceStates[piece] != 0)
                    {
                        downloadedInBuffer++;
                    }
                    else if (!afterSeek)
                    {
                        NativeFileApi.eVnkGcB3dw(torrentHandle, piece, NativeFileApi.BlockAccess.Fast, false);
                    }
                    else if (piece >= currentPiece + bufferPieceCount / 2)
                    {
                        NativeFileApi.eVnkGcB3dw(torrentHandle, piece, NativeFileApi.BlockAccess.Normal, false);
                    }
                    else
                    {
                        NativeFileApi.eVnkGcB3dw(torrentHandle, piece, NativeFileApi.BlockAccess.Fastest, false);
                    }
                }

                // Each downloaded window piece allows one more missing piece to get a Normal call.
                // Pieces after the window are served first, then pieces from firstPiece up to the
                // window.
                if (!afterSeek)
                {
                    int remaining = downloadedInBuffer;
                    for (int piece = currentPiece + bufferPieceCount; piece <= lastPiece; piece++)
                    {
                        if (remaining > 0 && pieceStates[piece] == 0)
                        {
                            NativeFileApi.eVnkGcB3dw(torrentHandle, piece, NativeFileApi.BlockAccess.Normal, false);
                            remaining--;
                        }
                    }

                    for (int piece = firstPiece; piece < currentPiece; piece++)
                    {
                        if (remaining > 0 && pieceStates[piece] == 0)
                        {
                            NativeFileApi.eVnkGcB3dw(torrentHandle, piece, NativeFileApi.BlockAccess.Normal, false);
                            remaining--;
                        }
                    }
                }

                NativeFileApi.qAokfusrQX(torrentHandle);
                // Slides the window start past every contiguous downloaded piece, so the next pass
                // prioritises further ahead.
                for (int piece = currentPiece; piece < lastPiece + 1; piece++)
                {
                    if (pieceStates[piece] == 0)
                    {
                        break;
                    }

                    currentPiece++;
                }

                // Once the whole file is passed, the loop only slows its polling; it still reacts
                // to a later seek.
                if (currentPiece > lastPiece)
                {
                    Thread.Sleep(1000);
                }
            }

            Console.WriteLine(Resources2.StringResources.GetString(15394));
        }

        public void RequestCancel()
        {
            IsCancellationRequested = true;
        }
    }
}
