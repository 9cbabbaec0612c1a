/*
 * Records an MPEG-4 file with Media Foundation: H.264 video encoded from RGB32 frames that callers
 * push in, plus optional AAC audio pulled from a capture device chosen by symbolic link. Start
 * runs a thread that builds the sink writer and its streams, begins writing, then loops reading
 * and writing audio until Stop sets the exit flag, and finally finalizes the file. Video arrives
 * through WriteVideoSample, either directly or via WriteVideoSampleAsync's queue and worker
 * thread. Both streams' timestamps are rebased onto a shared zero under _syncLock. Dispose stops,
 * releases the COM objects and shuts Media Foundation down.
 */
using MediaFoundation;
using MediaFoundation.Misc;
using MediaFoundation.ReadWrite;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Threading;
using WPFMediaKit.Threading;

namespace WPFMediaKit.MediaFoundation
{
    internal class MyMFCameraRecorder : IDisposable
    {
        /// <summary>
        /// Used as the H.264 stream's average bit rate.
        /// </summary>
        public const int VideoBitrate = 5000000;
        /// <summary>
        /// Stored in the AAC output type's average-bytes-per-second attribute.
        /// </summary>
        public const int AudioBitrate = 20000;
        public const int AudioSampleRate = 44100;
        public const int AudioSampleSize = 16;
        public const int AudioChannelCount = 2;

        bool _bFirst = false; 

        bool _disposed;

        Thread m_thread;

        Thread m_audioThread;

        Thread m_videoThread;

        bool m_bExit;

        IMFMediaSource _audioMediaSource;

        IMFSourceReader _audioSourceReader;

        /// <summary>
        /// -1 means no stream is registered; WriteVideoSample skips writing while the video index
        /// is -1, and Release resets both indices to it.
        /// </summary>
        private int _sinkVideoStmIdx = -1;

        private int _sinkAudioStmIdx = -1;

        /// <summary>
        /// The capture reader's current audio type, used unchanged as the sink's audio input type.
        /// </summary>
        IMFMediaType _srcOutputAudioType;

        IMFSinkWriter _sinkWriter;

        /// <summary>
        /// All times here are in 100-ns units, the same unit as DateTime ticks, which lets them be
        /// mixed. The BaseTime fields hold each stream's first sample time, and the BaseTicks
        /// fields hold the wall clock when that sample arrived.
        /// </summary>
        long _llAudioBaseTime;

        long _llVideoBaseTime;

        long _llAudioBaseTicks;

        long _llVideoBaseTicks;

        /// <summary>
        /// The arrival tick of whichever stream started second, used as time zero of the file;
        /// while it is 0, neither stream writes anything.
        /// </summary>
        long _llBaseTicks;

        /// <summary>
        /// A queued frame for the video worker; the sample reference travels with the pointer to
        /// its memory.
        /// </summary>
        struct VideoData
        {
            public int DataSize;
            public int Stride;
            public int VideoHeight;
            public long SampleTime;
            public long SampleDuartion;
            public DirectShowLib.IMediaSample Sample;
            public IntPtr SampleData;
        }

        Queue<VideoData> m_allVideoFrame = new Queue<VideoData>();

        [DllImport("kernel32.dll", EntryPoint = "RtlMoveMemory")]
        private static extern void CopyMemory(IntPtr Destination, IntPtr Source, [MarshalAs(UnmanagedType.U4)] int Length);

        /// <summary>
        /// Guards the timestamp bases and every WriteSample call; Release takes it too, so objects
        /// are not released in the middle of a write.
        /// </summary>
        private readonly object _syncLock = new object();

        public MyMFCameraRecorder()
        {
            // Started here and shut down in Dispose, so each instance brackets its own Media
            // Foundation use.
            MFExtern.MFStartup(0x20070, MFStartup.Full);
            _bFirst = true;
        }

        /// <summary>
        /// Expected to contain wave:{...}; only the text inside the braces is used to find the
        /// device.
        /// </summary>
        public string AudioSymbolicLink { get; set; }

        public string RecordFileName { get; set; }

        public Size Resolution { get; set; }

        public uint FPS { get; set; }

        /// <summary>
        /// Each step runs only if the previous one returned S_OK, and the first failing result is
        /// returned with sinkWriter left null. The writer gets an MPEG-4 container and has
        /// throttling disabled.
        /// </summary>
        public HResult CreateSinkWriter(string filename, out IMFSinkWriter sinkWriter)
        {
            HResult hr = HResult.S_OK;

            sinkWriter = null;

            IMFAttributes attributes;
            MFExtern.MFCreateAttributes(out attributes, 0x02);
            hr = attributes.SetGUID(MFAttributesClsid.MF_TRANSCODE_CONTAINERTYPE, MFTranscodeContainerType.MPEG4);
            if (hr == HResult.S_OK)
            {
                hr = attributes.SetUINT32(MFAttributesClsid.MF_SINK_WRITER_DISABLE_THROTTLING, 1);
                if (hr == HResult.S_OK)
                {
                    hr = MFExtern.MFCreateSinkWriterFromURL(filename, null, attributes, out sinkWriter);
                }
            }

            return hr;
        }

        /// <summary>
        /// Adds the H.264 output stream, then declares RGB32 input of the same size and frame rate,
        /// so the writer encodes from RGB32 frames. Each call is nested under the previous one's
        /// success, so hr is either the first failure or S_OK, and the stream index is meaningful
        /// only when it is S_OK.
        /// </summary>
        public HResult AddVideoStream(uint bitRate, Size res, uint fps, IMFSinkWriter sinkWriter, out int sinkVideoStmIdx)
        {
            HResult hr = HResult.S_OK;
            sinkVideoStmIdx = 0;

            // Set the writer input properties.
            if (sinkWriter == null)
            {
                // A null writer gives E_POINTER, with the index left at 0.
                hr = HResult.E_POINTER;
                return hr;
            }

            // Step1. Configure the output media type(for encode).
            IMFMediaType mediaTypeOut;
            hr = MFExtern.MFCreateMediaType(out mediaTypeOut);
            if (hr == HResult.S_OK)
            {
                hr = mediaTypeOut.SetGUID(MFAttributesClsid.MF_MT_MAJOR_TYPE, MFMediaType.Video);
                if (hr == HResult.S_OK)
                {
                    hr = mediaTypeOut.SetGUID(MFAttributesClsid.MF_MT_SUBTYPE, MFMediaType.H264);
                    if (hr == HResult.S_OK)
                    {
                        // We'll configure all the default values for this H264 encoding for now:
                        hr = mediaTypeOut.SetUINT32(MFAttributesClsid.MF_MT_AVG_BITRATE, bitRate);
                        if (hr == HResult.S_OK)
                        {
                            hr = mediaTypeOut.SetSize(MFAttributesClsid.MF_MT_FRAME_SIZE, (uint)(res.Width), (uint)(res.Height));
                            if (hr == HResult.S_OK)
                            {
                                hr = mediaTypeOut.SetRatio(MFAttributesClsid.MF_MT_FRAME_RATE, fps, 1);
                                if (hr == HResult.S_OK)
                                {
                                    hr = mediaTypeOut.SetUINT32(MFAttributesClsid.MF_MT_INTERLACE_MODE, (int)MFVideoInterlaceMode.Progressive);
                                    if (hr == HResult.S_OK)
                                    {
                                        hr = mediaTypeOut.SetRatio(MFAttributesClsid.MF_MT_MPEG2_PROFILE, 66, 1);
                                        if (hr == HResult.S_OK)
                                        {
                                            hr = mediaTypeOut.SetUINT32(MFAttributesClsid.MF_LOW_LATENCY, 1);
                                            if (hr == HResult.S_OK)
                                            {
                                                // Now we add the stream with this configured Output media type.
                                                hr = sinkWriter.AddStream(mediaTypeOut, out sinkVideoStmIdx);
                                                if (hr == HResult.S_OK)
                                                {
                                                    // Step2. Configure the input media type(for RGB32).
                                                    IMFMediaType mediaTypeIn;
                                                    hr = MFExtern.MFCreateMediaType(out mediaTypeIn);
                                                    if (hr == HResult.S_OK)
                                                    {
                                                        hr = mediaTypeIn.SetGUID(MFAttributesClsid.MF_MT_MAJOR_TYPE, MFMediaType.Video);
                                                        if (hr == HResult.S_OK)
                                                        {
                                                            // Input to be RGB32.
                                                            hr = mediaTypeIn.SetGUID(MFAttributesClsid.MF_MT_SUBTYPE, MFMediaType.RGB32);
                                                            if (hr == HResult.S_OK)
                                                            {
                                                                // Set other properties.
                                                                hr = mediaTypeIn.SetUINT32(MFAttributesClsid.MF_MT_INTERLACE_MODE, (int)MFVideoInterlaceMode.Progressive);
                                                                if (hr == HResult.S_OK)
                                                                {
                                                                    hr = mediaTypeIn.SetRatio(MFAttributesClsid.MF_MT_FRAME_RATE, fps, 1);
                                                                    if (hr == HResult.S_OK)
                                                                    {
                                                                        hr = mediaTypeIn.SetSize(MFAttributesClsid.MF_MT_FRAME_SIZE, (uint)(res.Width), (uint)(res.Height));
                                                                        if (hr == HResult.S_OK)
                                                                        {
                                                                            hr = mediaTypeIn.SetRatio(MFAttributesClsid.MF_MT_PIXEL_ASPECT_RATIO, 1, 1);
                                                                            if (hr == HResult.S_OK)
                                                                            {
                                                                                // Now Setting the input media type.
                                                                                hr = sinkWriter.SetInputMediaType(sinkVideoStmIdx, mediaTypeIn, null);
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return hr;
        }

        /// <summary>
        /// The output type is AAC with the given bytes-per-second, sample rate and channel count.
        /// Each setter's result is overwritten by the next call, so the returned value is that of
        /// AddStream, or of the first failing step before the setters.
        /// </summary>
        public HResult AddAudioStream(uint bitRate, int sampleSize, int sampleRate, int channelCount, IMFSinkWriter sinkWriter, out int sinkAudioStmIdx)
        {
            HResult hr = HResult.S_OK;
            sinkAudioStmIdx = 0;

            // Configure the output media type(for encode).
            IMFMediaType mediaTypeOut;
            hr = MFExtern.MFCreateMediaType(out mediaTypeOut);
            if (hr == HResult.S_OK)
            {
                hr = mediaTypeOut.SetGUID(MFAttributesClsid.MF_MT_MAJOR_TYPE, MFMediaType.Audio);
                if (hr == HResult.S_OK)
                {
                    hr = mediaTypeOut.SetGUID(MFAttributesClsid.MF_MT_SUBTYPE, MFMediaType.AAC);
                    if (hr == HResult.S_OK)
                    {
                        hr = mediaTypeOut.SetUINT32(MFAttributesClsid.MF_MT_AUDIO_AVG_BYTES_PER_SECOND, bitRate);
                        hr = mediaTypeOut.SetUINT32(MFAttributesClsid.MF_MT_AUDIO_SAMPLES_PER_SECOND, sampleRate);
                        hr = mediaTypeOut.SetUINT32(MFAttributesClsid.MF_MT_AUDIO_NUM_CHANNELS, channelCount);
                        hr = sinkWriter.AddStream(mediaTypeOut, out sinkAudioStmIdx);
                    }
                }
            }

            return hr;
        }

        /// <summary>
        /// Returns S_FALSE, with both outputs null, in three cases: no audio capture device exists,
        /// the link has no wave:{...} part, or no device link contains that part. Matching is a
        /// case-insensitive substring test, and the first match wins; e.g. wave:{ABC-1} yields
        /// ABC-1, which matches any device link containing abc-1 in any case.
        /// </summary>
        public HResult FindMatchingAudioDevice(string symbolicLink, out IMFMediaSource mediaSource, out IMFSourceReader sourceReader)
        {
            HResult hr = HResult.S_OK;

            mediaSource = null;
            sourceReader = null;
            IMFAttributes attributes;
            hr = MFExtern.MFCreateAttributes(out attributes, 1);
            if (hr == HResult.S_OK)
            {
                hr = attributes.SetGUID(MFAttributesClsid.MF_DEVSOURCE_ATTRIBUTE_SOURCE_TYPE, CLSID.MF_DEVSOURCE_ATTRIBUTE_SOURCE_TYPE_AUDCAP_GUID);
                if (hr == HResult.S_OK)
                {
                    IMFActivate[] audioDevices = null;
                    int iDevCount = 0;
                    hr = MFExtern.MFEnumDeviceSources(attributes, out audioDevices, out iDevCount);
                    if (hr == HResult.S_OK)
                    {
                        if (iDevCount <= 0)
                        {
                            hr = HResult.S_FALSE;
                            return hr;
                        }

                        int id = -1;
                        string szSymLink = "";
                        // The lazy capture takes everything between wave:{ and the first closing
                        // brace.
                        var reg = new Regex("wave\\:\\{(.*?)\\}");
                        var mth = reg.Match(symbolicLink);
                        if (mth.Success)
                        {
                            szSymLink = mth.Groups[1].Captures[0].Value;
                        }
                        else
                        {
                            hr = HResult.S_FALSE;
                            return hr;
                        }

                        string sLink = null;
                        for (int i = 0; i < iDevCount; i++)
                        {
                            audioDevices[i].GetAllocatedString(MFAttributesClsid.MF_DEVSOURCE_ATTRIBUTE_SOURCE_TYPE_AUDCAP_SYMBOLIC_LINK, ref sLink);
                            if (sLink.ToLower().Contains(szSymLink.ToLower()))
                            {
                                id = i;
                                break;
                            }
                        }

                        if (id == -1)
                        {
                            hr = HResult.S_FALSE;
                            return hr;
                        }

                        hr = audioDevices[id].ActivateObject<IMFMediaSource>(out mediaSource);
                        if (hr == HResult.S_OK)
                        {
                            hr = MFExtern.MFCreateSourceReaderFromMediaSource(mediaSource, null, out sourceReader);
                        }
                    }
                }
            }

            return hr;
        }

        /// <summary>
        /// Returns at once if a recording thread already exists. RecordFileName, Resolution, FPS
        /// and AudioSymbolicLink are read on the new thread, so they must be set before Start.
        /// </summary>
        public void Start()
        {
            //Start Writing.
            if (m_thread != null)
            {
                return;
            }
            m_thread = new Thread(() =>
            {
                HResult hr;
                bool hasAudioCapture = true;
                hr = CreateSinkWriter(RecordFileName, out _sinkWriter);
                if (hr != HResult.S_OK)
                {
                    // A setup failure releases whatever COM objects were created and ends the
                    // thread without writing or finalizing.
                    Release();
                    return;
                }
                hr = AddVideoStream(VideoBitrate, Resolution, FPS, _sinkWriter, out _sinkVideoStmIdx);
                if (hr != HResult.S_OK)
                {
                    Release();
                    return;
                }
                if (!string.IsNullOrEmpty(AudioSymbolicLink))
                {
                    // A failed device lookup only drops audio; the recording continues with video
                    // alone.
                    if (FindMatchingAudioDevice(this.AudioSymbolicLink, out _audioMediaSource, out _audioSourceReader) != HResult.S_OK)
                    {
                        hasAudioCapture = false;
                    }
                    else
                    {
                        hasAudioCapture = true;
                    }
                }
                else
                {
                    hasAudioCapture = false;
                }
                if (hasAudioCapture)
                {
                    // The reader's current output type becomes the writer's audio input, so the
                    // writer has to accept that format for AAC encoding; a failure here aborts the
                    // whole recording.
                    AddAudioStream(AudioBitrate, AudioSampleSize, AudioSampleRate, AudioChannelCount, _sinkWriter, out _sinkAudioStmIdx);
                    hr = _audioSourceReader.GetCurrentMediaType(unchecked((int)MF_SOURCE_READER.FirstAudioStream), out _srcOutputAudioType);
                    if (hr != HResult.S_OK)
                    {
                        Release();
                        return;
                    }
                    hr = _sinkWriter.SetInputMediaType(_sinkAudioStmIdx, _srcOutputAudioType, null);
                    if (hr != HResult.S_OK)
                    {
                        Release();
                        return;
                    }
                }
                hr = _sinkWriter.BeginWriting();
                if (hr != HResult.S_OK)
                {
                    Release();
                    return;
                }

                _llAudioBaseTime = 0;
                _llVideoBaseTime = 0;
                while (true)
                {
                    if(m_bExit)
                    {
                        break;
                    }
                    // Without an audio reader, this keeps the audio base tick non-zero, refreshing
                    // it every 30 ms. That lets the first video frame become time zero on its own
                    // instead of waiting for audio.
                    if(_audioSourceReader == null)
                    {
                        _llAudioBaseTicks = DateTime.Now.Ticks;
                        Thread.Sleep(30);
                        continue;
                    }
                    int dwStreamIndex;
                    MF_SOURCE_READER_FLAG dwFlags;
                    long llAudioTimestamp;
                    IMFSample pSample;
                    // Reads from any of the reader's streams; a call that returns flags without a
                    // sample yields a null sample, which is skipped below.
                    hr = _audioSourceReader.ReadSample(unchecked((int)MF_SOURCE_READER.AnyStream), 0, out dwStreamIndex, out dwFlags, out llAudioTimestamp, out pSample);

                    if ((dwFlags & MF_SOURCE_READER_FLAG.EndOfStream) != 0)
                    {
                        break;
                    }

                    if (pSample == null)
                    {
                        continue;
                    }

                    // The first audio sample fixes the audio base. If video has already started,
                    // audio is the later stream, and its arrival becomes the shared zero.
                    if (_llAudioBaseTicks == 0)
                    {
                        _llAudioBaseTime = llAudioTimestamp;
                        _llAudioBaseTicks = DateTime.Now.Ticks;

                        if(_llVideoBaseTicks != 0)
                        {
                            _llBaseTicks = _llAudioBaseTicks;
                        }
                    }

                    lock(_syncLock)
                    {
                        if(this._llBaseTicks != 0)
                        {
                            // Output time = (this stream's start tick − shared zero) + elapsed
                            // stream time. E.g. if video starts at tick 1000000 and audio at
                            // 1500000, the zero is 1500000, so audio begins at 0. A video frame
                            // 600000 units into its stream gets 100000, while one only 400000 in
                            // gets −100000 and is dropped.
                            llAudioTimestamp = (_llAudioBaseTicks - _llBaseTicks) + (llAudioTimestamp - _llAudioBaseTime);
                            if (llAudioTimestamp >= 0)
                            {
                                pSample.SetSampleTime(llAudioTimestamp);
                                if (_sinkWriter != null)
                                {
                                    _sinkWriter.WriteSample(_sinkAudioStmIdx, pSample);
                                }
                            }
                        }
                    }

                    Thread.Sleep(1);
                }

                // Finalize runs on this thread after the loop ends, so Stop's Join returns only
                // once the file is complete.
                _sinkWriter.Finalize_();
            });
            m_thread.Start();
        }

        /// <summary>
        /// Sets the exit flag and waits for the recording thread. The flag is only ever set to true
        /// in this class, so after Stop, WriteVideoSampleAsync ignores frames and its worker ends.
        /// </summary>
        public HResult Stop()
        {
            HResult hr = HResult.S_OK;
            m_bExit = true;
            if(m_thread != null)
            {
                m_thread.Join();
                m_thread = null;
            }
            return hr;
        }

        /// <summary>
        /// Order matters: _disposed makes WriteVideoSample refuse new frames, and Stop lets the
        /// thread finalize the file. Only then are the COM objects released and Media Foundation
        /// shut down.
        /// </summary>
        public void Dispose()
        {
            _bFirst = true;
            _disposed = true;
            Stop();
            Release();
            MFExtern.MFShutdown();
        }

        /// <summary>
        /// Copies one frame into a new Media Foundation buffer, wraps it in a sample and writes it
        /// with a rebased time. data must point to size bytes laid out as videoHeight rows of
        /// stride bytes, and sampleTime is in 100-ns units. Returns S_FALSE after Dispose, the
        /// first failing HRESULT from buffer setup, or the WriteSample result. It also returns S_OK
        /// when the frame is skipped because the shared zero is not set yet.
        /// </summary>
        public HResult WriteVideoSample(IntPtr data, int size, int stride, int videoHeight, long sampleTime, long sampleDuration)
        {
            HResult hr = HResult.S_OK;

            if (_disposed) return HResult.S_FALSE;

            IMFSample sample;
            hr = MFExtern.MFCreateSample(out sample);
            if (hr != HResult.S_OK)
            {
                return hr;
            }

            IMFMediaBuffer buffer;
            hr = MFExtern.MFCreateMemoryBuffer(size, out buffer);
            if (hr != HResult.S_OK)
            {
                return hr;
            }

            IntPtr ptrBuffer;
            int maxLength = 0;
            int currentLength = 0;
            hr = buffer.Lock(out ptrBuffer, out maxLength, out currentLength);
            if (hr != HResult.S_OK)
            {
                return hr;
            }

            // The source starts at the last row and steps back one stride per row, so rows are
            // flipped top to bottom. E.g. stride 2560 and height 480 give size 1228800; copying
            // starts at offset 1226240, and the last row copied is at offset 0.
            hr = MFExtern.MFCopyImage(ptrBuffer, stride, data + size - stride, -stride, stride, videoHeight);
            if (hr != HResult.S_OK)
            {
                return hr;
            }

            hr = buffer.Unlock();
            if (hr != HResult.S_OK)
            {
                return hr;
            }

            hr = buffer.SetCurrentLength(size);
            if (hr != HResult.S_OK)
            {
                return hr;
            }

            hr = sample.AddBuffer(buffer);
            if (hr != HResult.S_OK)
            {
                return hr;
            }

            lock(_syncLock)
            {
                // The first frame fixes the video base. If audio has already started, or the
                // no-audio loop has set its tick, video is the later stream, and its arrival
                // becomes the shared zero.
                if (_llVideoBaseTicks == 0)
                {
                    _llVideoBaseTime = sampleTime;
                    _llVideoBaseTicks = DateTime.Now.Ticks;
                }

                if (_llBaseTicks == 0 && _llAudioBaseTicks != 0)
                {
                    _llBaseTicks = _llVideoBaseTicks;
                }

                if (_llBaseTicks != 0)
                {
                    sampleTime = (_llVideoBaseTicks - _llBaseTicks) + (sampleTime - _llVideoBaseTime);
                    // Frames that map to a negative time, from before the later stream started,
                    // are dropped, as are frames arriving while the video stream index is unset.
                    if (_sinkWriter !=  null && _sinkVideoStmIdx != -1 && sampleTime >= 0)
                    {
                        sample.SetSampleTime(sampleTime);
                        hr = _sinkWriter.WriteSample(_sinkVideoStmIdx, sample);
                    }
                }
            }
            Marshal.FinalReleaseComObject(buffer);
            Marshal.FinalReleaseComObject(sample);

            return hr;
        }

        /// <summary>
        /// Queues the frame and, on first use, starts a worker thread that feeds the queue into
        /// WriteVideoSample in arrival order. Only the pointer to the sample's memory is stored, so
        /// that memory has to stay valid until the worker copies it. Frames are ignored once
        /// m_bExit is set.
        /// </summary>
        public void WriteVideoSampleAsync(ref DirectShowLib.IMediaSample sample, int size, int stride, int videoHeight, long sampleTime, long sampleDuration)
        {
            if(m_bExit)
            {
                return;
            }
            IntPtr samplePtr;
            sample.GetPointer(out samplePtr);
            VideoData videoData = new VideoData()
            {
                DataSize = size,
                Stride = stride,
                VideoHeight = videoHeight,
                SampleTime = sampleTime,
                SampleDuartion = sampleDuration,
                Sample = sample,
                SampleData = samplePtr
            };
            // The Queue is filled here and drained on the worker thread, so both sides lock it.
            lock (m_allVideoFrame)
            {
                m_allVideoFrame.Enqueue(videoData);
            }
            // The worker is created once. It polls every 1 ms and stops when m_bExit is set,
            // leaving any frames still queued.
            if(m_videoThread == null)
            {
                m_videoThread = new Thread(() =>
                {
                    while(true)
                    {
                        if(m_bExit)
                        {
                            break;
                        }
                        while(true)
                        {
                            VideoData ptr;
                            lock (m_allVideoFrame)
                            {
                                if (m_allVideoFrame.Count == 0)
                                {
                                    break;
                                }
                                ptr = m_allVideoFrame.Dequeue();
                            }
                            WriteVideoSample(ptr.SampleData, ptr.DataSize, ptr.Stride, ptr.VideoHeight, ptr.SampleTime, ptr.SampleDuartion);
                        }
                        Thread.Sleep(1);
                    }
                });
                m_videoThread.Start();
            }
        }

        /// <summary>
        /// Releases the audio type, source, reader and writer under _syncLock, so no write is in
        /// progress, then marks both stream indices as unset. It does not finalize the file; that
        /// is left to the recording thread.
        /// </summary>
        public void Release()
        {
            lock (_syncLock)
            {
                if (null != _srcOutputAudioType)
                {
                    Marshal.ReleaseComObject(_srcOutputAudioType);
                }

                if (null != _audioMediaSource)
                {
                    Marshal.ReleaseComObject(_audioMediaSource);
                }

                if (null != _audioSourceReader)
                {
                    Marshal.ReleaseComObject(_audioSourceReader);
                }

                if (null != _sinkWriter)
                {
                    Marshal.ReleaseComObject(_sinkWriter);
                }
            }

            _sinkVideoStmIdx = -1;
            _sinkAudioStmIdx = -1;
        }
    }
}
