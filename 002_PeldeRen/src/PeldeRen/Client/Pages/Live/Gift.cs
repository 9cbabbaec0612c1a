/*
 * Describes one gift entry as ten string fields and one double, each behind a property that
 * returns or overwrites its field with no validation. Data keeps a list of these, so each instance
 * sits inside a room record. The strings start as null and gx starts at 0.0 until a setter runs.
 */
namespace PeldeRen.Client.Pages.Live
{
    /// <summary>
    /// There is no constructor or Equals override, so two Gift objects with the same id are still
    /// distinct. Removing duplicates from a list means comparing id explicitly.
    /// </summary>
    public class Gift
    {
        /// <summary>
        /// id is text, so "05" and "5" are treated as different gifts by any string comparison.
        /// </summary>
        private string _id;
        private string _name;
        private string _pc;
        private string _type;
        /// <summary>
        /// _gx is the only non-string field. Because it is a binary double, a value such as 0.1 +
        /// 0.2 is stored as 0.30000000000000004 and does not equal 0.3, so equality tests on gx
        /// need a tolerance.
        /// </summary>
        private double _gx;
        private string _desc;
        private string _intro;
        private string _pimg;
        /// <summary>
        /// pimg, mimg, cimg and himg are four unrelated strings. Any of them may be null or empty
        /// independently, so display code that picks one needs its own fallback.
        /// </summary>
        private string _mimg;
        private string _cimg;
        private string _himg;

        public string id
        {
            // Like every accessor in these classes, this is marked NoInlining, so it stays a
            // separate call instead of being folded into the caller by the JIT.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return this._id;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                this._id = value;
            }
        }

        public string name
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return this._name;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                this._name = value;
            }
        }

        public string pc
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return this._pc;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                this._pc = value;
            }
        }

        public string type
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return this._type;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                this._type = value;
            }
        }

        public double gx
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return this._gx;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                // Stores NaN, infinity or negative numbers as given, since nothing checks the
                // value.
                this._gx = value;
            }
        }

        public string desc
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return this._desc;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                this._desc = value;
            }
        }

        public string intro
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return this._intro;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                // intro and desc are separate fields, and setting one never changes the other.
                this._intro = value;
            }
        }

        public string pimg
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return this._pimg;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                this._pimg = value;
            }
        }

        public string mimg
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return this._mimg;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                this._mimg = value;
            }
        }

        public string cimg
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return this._cimg;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                this._cimg = value;
            }
        }

        public string himg
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return this._himg;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                // himg is the last field and is set like the rest: the old string is simply
                // replaced, and null is allowed.
                this._himg = value;
            }
        }
    }

}
