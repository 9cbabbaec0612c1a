/*
 * Carries data in both directions for LoadLocalCommentWindow. The caller fills FilePath, DmItems,
 * DmGroup and NextCount before it constructs the window. The window's buttons write FollowResult,
 * Result and sometimes Shift back to the same instance, and the caller reads them after the window
 * closes. Each property reads or writes its backing field directly, with no checks or change
 * notifications.
 */
#pragma warning disable CS1591

namespace PeldeRen.Client.AppWindow
{
    using Torlatro.DmEngine;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;

    public class LoadLocalCommentParams
    {
        private string _filePath;
        /// <summary>
        /// The window reads Count and sorts these by Time for display, so this must be non-null
        /// before the window is constructed.
        /// </summary>
        private List<DmItem> _dmItems;
        /// <summary>
        /// The window assigns Shift on this group when confirmation parses a number, so it must be
        /// non-null in that case.
        /// </summary>
        private DmGroup _dmGroup;
        /// <summary>
        /// Written only when the shift text parses as a float. Otherwise it keeps its earlier
        /// value, which is 0 if it was never set.
        /// </summary>
        private float _shift;
        /// <summary>
        /// Only a value above 0 makes the window show the follow-up checkbox. For example, 3 gives
        /// a prompt covering the next 3 episodes.
        /// </summary>
        private int _nextCount;
        /// <summary>
        /// Set by both buttons from the checkbox. An unchecked or indeterminate box gives false.
        /// </summary>
        private bool _followResult;
        /// <summary>
        /// The confirm button sets this to true and the close button sets it to false. If the
        /// window closes any other way, it is not written and keeps its prior value.
        /// </summary>
        private bool _result;

        public string FilePath
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get
            {
                return this._filePath;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this._filePath = value;
            }
        }

        public List<DmItem> DmItems
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._dmItems;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this._dmItems = value;
            }
        }

        public DmGroup DmGroup
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._dmGroup;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this._dmGroup = value;
            }
        }

        public float Shift
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._shift;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this._shift = value;
            }
        }

        public int NextCount
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._nextCount;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this._nextCount = value;
            }
        }

        public bool FollowResult
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._followResult;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this._followResult = value;
            }
        }

        public bool Result
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._result;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this._result = value;
            }
        }
    }
}

#pragma warning restore CS1591
