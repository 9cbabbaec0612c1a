/*
 * Decouples frame capture from encoding. Frames are posted onto a list through the object's
 * dispatcher. A dedicated MTA thread takes them in arrival order and writes each one through the
 * recorder's WriteVideoSample, removing it only after the write returns. Stop sets a flag and
 * waits for the thread, which clears whatever is still queued on its way out.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using WPFMediaKit.MediaFoundation;
using WPFMediaKit.Threading;

namespace WPFMediaKit.DirectShow.MediaPlayers
{
	class VideoEncodeThread : WorkDispatcherObject, IDisposable
	{
        /// <summary>
        /// Stride is bytes per row, the buffer size is Stride times Height, and SampleTime is in
        /// seconds.
        /// </summary>
        public class VideoFrameInfo
        {
            public double SampleTime { get; set; }
            private DirectShowLib.IMediaSample mediaSample;
            public IntPtr MediaSamplePtr { get; set; }
            public int Stride { get; set; }
            public int Height { get; set; }
            public long Duration { get; set; }
        }

        bool _toStop;
        Thread _thread;
        List<VideoFrameInfo> _allMediaSamples;
        MyMFCameraRecorder _cameraRecorder;

        public VideoEncodeThread(MyMFCameraRecorder cameraRecorder)
        {
            _allMediaSamples = new List<VideoFrameInfo>();
            _cameraRecorder = cameraRecorder;
            _toStop = false;
        }

        public void Start()
        {
            if (_thread == null)
            {
                _thread = new Thread(() =>
                {
                    // The stop flag is checked only in this outer loop, so the thread drains a
                    // non-empty queue before it notices Stop.
                    while (!_toStop)
                    {
                        while (_allMediaSamples.Count > 0)
                        {
                            VideoFrameInfo frameInfo;
                            // The head is read under the lock but encoded outside it, so
                            // AppendVideoFrame is not blocked while encoding runs. It is still at
                            // index 0 afterwards because only this thread removes items.
                            lock (_allMediaSamples)
                            {
                                frameInfo = _allMediaSamples[0];
                            }
                            int width = frameInfo.Stride;
                            int bufferSize = width * frameInfo.Height;
                            // Seconds become 100-ns units, e.g. 2.5 s gives 25000000; a Stride of
                            // 2560 and Height of 720 give a 1843200-byte buffer.
                            _cameraRecorder.WriteVideoSample(frameInfo.MediaSamplePtr, bufferSize, width, frameInfo.Height, (long)(frameInfo.SampleTime * 10000000L), frameInfo.Duration);
                            lock (_allMediaSamples)
                            {
                                _allMediaSamples.RemoveAt(0);
                            }
                        }
                        Thread.Sleep(1);
                    }
                    lock (_allMediaSamples)
                    {
                        _allMediaSamples.Clear();
                    }
                });
            }
            // Apartment state can only be set before the thread starts.
            _thread.SetApartmentState(ApartmentState.MTA);
            _thread.Start();
        }

        public void Stop()
        {
            if (_thread != null && _thread.IsAlive)
            {
                _toStop = true;
                _thread.Join();
            }
        }

        public void AppendVideoFrame(VideoFrameInfo frameInfo)
        {
            EnsureThread(ApartmentState.MTA);
            Dispatcher.BeginInvoke(new Action(() =>
            {
                lock (_allMediaSamples)
                {
                    _allMediaSamples.Add(frameInfo);
                }
            }));
        }

        /// <summary>
        /// The recorder passed to the constructor is not disposed here.
        /// </summary>
        public void Dispose()
        {
            Stop();
        }
    }
}
