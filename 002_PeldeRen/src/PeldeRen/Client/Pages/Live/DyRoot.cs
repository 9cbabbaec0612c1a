/*
 * Wraps one response as an int error field and a Data payload, both plain get/set properties with
 * no checks. error reads 0 and data reads null until they are set, so callers must null-check data
 * before reading its fields.
 */
namespace PeldeRen.Client.Pages.Live
{
    public class DyRoot
    {
        private int _error;
        private Data _data;

        public int error
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return this._error;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                this._error = value;
            }
        }

        public Data data
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return this._data;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                this._data = value;
            }
        }
    }

}
