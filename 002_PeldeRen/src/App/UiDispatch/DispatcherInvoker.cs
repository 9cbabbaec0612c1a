/*
 * Runs a caller-supplied Action on the WPF application's dispatcher thread, either waiting for it
 * or queuing it. Both public methods do nothing when there is no current Application. They run the
 * action inline when the dispatcher is missing or the caller is already on its thread. Otherwise
 * they pass it to Dispatcher.Invoke or BeginInvoke at the given priority.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Threading;

namespace App.UiDispatch
{
    internal static class DispatcherInvoker
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void InvokeOnUiThread(object a, DispatcherPriority b = DispatcherPriority.Normal)
        {
            // Before an Application exists, the action is dropped without running and without any
            // error.
            if (GetCurrentApplication() == null)
                return;

            Dispatcher dispatcher = (Dispatcher)GetDispatcher(GetCurrentApplication());
            // CheckAccess is true on the dispatcher's own thread, so the action runs directly
            // there instead of going through the dispatcher.
            if (dispatcher == null || HasThreadAccess(dispatcher))
            {
                RunAction(a);
            }
            else
            {
                // Blocks the calling thread until the UI thread has run the action.
                InvokeActionSynchronously(dispatcher, a, b);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void BeginInvokeOnUiThread(object a, DispatcherPriority b = DispatcherPriority.Normal)
        {
            if (GetCurrentApplication() == null)
                return;

            Dispatcher dispatcher = (Dispatcher)GetDispatcher(GetCurrentApplication());
            if (dispatcher == null || HasThreadAccess(dispatcher))
            {
                // On the UI thread, this asynchronous variant still runs the action immediately
                // rather than queuing it behind pending work.
                RunAction(a);
            }
            else
            {
                // Returns at once; the DispatcherOperation is discarded, and the empty argument
                // array suits the parameterless Action.
                BeginInvokeDelegate(dispatcher, a, b, Array.Empty<object>());
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetCurrentApplication()
        {
            return Application.Current;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetDispatcher(object a)
        {
            return ((DispatcherObject)a).Dispatcher;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool HasThreadAccess(object a)
        {
            return ((Dispatcher)a).CheckAccess();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void RunAction(object a)
        {
            ((Action)a).Invoke();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void InvokeActionSynchronously(object a, object b, DispatcherPriority c)
        {
            ((Dispatcher)a).Invoke((Action)b, c);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object BeginInvokeDelegate(object a, object b, DispatcherPriority c, object d)
        {
            return ((Dispatcher)a).BeginInvoke((Delegate)b, c, (object[])d);
        }
    }
}
