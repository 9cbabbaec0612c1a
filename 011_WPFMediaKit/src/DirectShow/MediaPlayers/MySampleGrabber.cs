/*
 * Receives DirectShow sample-grabber callbacks and turns them into events. In video mode, each
 * sample is counted for a frames-per-second estimate. The first sample's start time is published
 * through a static field and an event, and every sample is passed on with the gap since the
 * previous one. Raw buffers are forwarded with the configured size. In audio mode, samples are
 * only counted and timed, and buffers are ignored.
 */
using DirectShowLib;
using System;
using System.Runtime.InteropServices;

namespace WPFMediaKit.DirectShow.MediaPlayers
{
    /// <summary>
    /// With the default SampleType of 0, both callbacks take the audio path and no event fires; a
    /// non-zero type must be set for video events.
    /// </summary>
    internal class MySampleGrabber : ISampleGrabberCB
    {
        bool _bStop = false;
        long _rtLastStart;          // declare to save the last recorded start time
        long _rtLastEnd;            // declare to save the last recorded end time
        long _rtBeginTime;          // record the time where sampling start
        long _rtLastStartA;          // declare to save the last recorded start time
        long _rtLastEndA;            // declare to save the last recorded end time
        long _rtBeginTimeA;          // record the time where sampling start
        int _index;             // start from 1
        int _indexA;            // start from 1
        int _type;              // 0 handles audio samples, otherwise video
        FrameUtils _utils = new FrameUtils();
        /// <summary>
        /// Static, so every grabber instance shares it; it ends up holding the value from whichever
        /// instance received its first video sample last.
        /// </summary>
        public static long FirstVideoTime;

        public MySampleGrabber()
        {
            _bStop = false;
            _rtLastEnd = -1;
            _rtBeginTime = 0;
            _rtLastStart = -1;
            _rtLastEndA = -1;
            _rtBeginTimeA = 0;
            _rtLastStartA = -1;
            _type = 0;
            _index = 0;
        }

        public int SampleCB(double SampleTime, IMediaSample pSample)
        {
            if (_bStop)
            {
                return 0;
            }

            long rtStart, rtEnd;
            pSample.GetTime(out rtStart, out rtEnd);

            // A sample starting at 0 or 1 is flagged as a discontinuity; any later start clears
            // the flag.
            pSample.SetDiscontinuity(rtStart <= 1);             // set the discontinuity flag

            if (_type == 0)
            {
                _indexA++;

                if (_rtLastStartA == -1)
                {
                    // first sample; record the time for computing offset
                    _rtBeginTimeA = rtStart;
                }
                _rtLastStartA = rtStart;
            }
            else
            {
                _index++;
                _utils.calcFps();

                if (_rtLastStart == -1)
                {
                    // first sample; record the time for computing offset
                    _rtBeginTime = rtStart;
                    FirstVideoTime = rtStart;
                    if (FirstVideoTimeChangedHandler != null)
                    {
                        FirstVideoTimeChangedHandler(FirstVideoTime);
                    }
                }

                if (OnSampleDelegateHandler != null)
                {
                    // The third argument is the gap between consecutive start times, or 0 for the
                    // first sample; e.g. a previous start of 333333 and a current start of 666666
                    // give 333333.
                    OnSampleDelegateHandler(SampleTime, pSample, _rtLastStart == -1 ? 0 : rtStart - _rtLastStart);
                }
                _rtLastStart = rtStart;
            }



            // The sample is released right after the handlers return, so a handler gets it only
            // for the duration of its call.
            Marshal.ReleaseComObject(pSample);

            return 0;
        }

        public int BufferCB(double SampleTime, IntPtr pBuffer, int BufferLen)
        {
            if (_bStop)
            {
                return 0;
            }
            if (_type == 0)
            {
                return 0;
            }

            // The buffer pointer is passed on without copying, together with DesiredWidth and
            // DesiredHeight rather than any size read from the buffer.
            if (OnBufferDelegateHandler != null)
            {
                OnBufferDelegateHandler(SampleTime, DesiredWidth, DesiredHeight, pBuffer, BufferLen);
            }
            return 0;
        }

        public int SampleType
        {
            get
            {
                return _type;
            }
            set
            {
                _type = value;
            }
        }

        public int DesiredWidth
        {
            get;
            set;
        }

        public int DesiredHeight
        {
            get;
            set;
        }
        public delegate void OnBufferDelegate(double SampleTime, int width, int height, System.IntPtr pBuffer, int BufferLen);

        public event OnBufferDelegate OnBufferDelegateHandler;

        public delegate void OnSampleDelegate(double SampleTime, IMediaSample sample, long duration);

        public event OnSampleDelegate OnSampleDelegateHandler;

        public delegate void OnFirstVideoTimeChangedDelegate(long time);

        public event OnFirstVideoTimeChangedDelegate FirstVideoTimeChangedHandler;
    }

    public class FrameUtils
    {
        int _fps;
        int _frameCount;
        DateTime _lastTime = DateTime.Now;
        public FrameUtils()
        {
            Reset();
        }

        /// <summary>
        /// Counts calls in windows of just over a second. When the count is zero (the first call,
        /// and the call right after each window closes), it only opens a new window and returns 0.
        /// E.g. with a call every 100 ms, the window opens at t=0 with count 1 and reaches 11 at
        /// t=1000, which is not yet over 1000 ms. At t=1100 the count is 12, and that becomes the
        /// rate.
        /// </summary>
        public int calcFps()
        {
            if(_frameCount == 0)
            {
                _frameCount++;
                _lastTime = DateTime.Now;
                return 0;
            }
            _frameCount++;
            var nowTime = DateTime.Now;
            var diff = DateTime.Now - _lastTime;
            if(diff.TotalMilliseconds > 1000)
            {
                _fps = _frameCount;
                _frameCount = 0;
                _lastTime = nowTime;
            }
            return _fps;
        }

        public void Reset()
        {
            this._fps = 0;
            this._frameCount = 0;
        }

        /// <summary>
        /// Keeps the last completed window's value, even on calls where calcFps returns 0.
        /// </summary>
        public int FPS
        {
            get
            {
                return _fps;
            }
        }
    }
}
