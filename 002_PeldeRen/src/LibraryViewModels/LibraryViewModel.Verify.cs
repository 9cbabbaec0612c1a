/*
 * Thin async wrappers that start GetIsFileExits or GetTotalSize from callers that pass an untyped
 * object or expect a void-returning method.
 */
using System;
using System.Collections.Generic;
using FirstFloor.ModernUI.Presentation;
using PeldeRen.Client.Properties;
using Torlatro.EventService;
using Newtonsoft.Json;
using Zensatec.ClientModel.Cache;
namespace LibraryViewModels
{
    internal partial class LibraryViewModel : Torlatro.Injection.ModernUI.InjectedNotifyPropertyChanged
    {
        /// <summary>
        /// Because these are async void, a caller cannot await completion or catch exceptions from
        /// the awaited call.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private async void VerifyFiles(object obj)
        {
            // The argument is cast directly, so anything other than an IEnumerable<VideoFile>
            // throws InvalidCastException here; VerifyFilesFlagged differs only by passing true.
            await GetIsFileExits((IEnumerable<VideoFile>)obj, false);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private async void VerifyFilesFlagged(object obj)
        {
            await GetIsFileExits((IEnumerable<VideoFile>)obj, true);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private async void RefreshTotalSize()
        {
            await GetTotalSize();
        }
    }
}
