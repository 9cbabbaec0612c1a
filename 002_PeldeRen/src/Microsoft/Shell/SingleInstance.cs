/*
 * Lets only one instance run per user. The first start owns a named mutex and listens on a named
 * pipe. A later start writes its command-line arguments into the pipe and reports that it is not
 * first. The listener passes each received set of arguments to the running application on its UI
 * thread.
 */
using System;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Threading;
using System.Windows;

namespace Microsoft.Shell {
    /// <summary>
    /// Keeps one instance of the application per user: a later start hands its arguments to the
    /// running instance through a named pipe and ends.
    /// </summary>
    public static class SingleInstance<TApplication> where TApplication : Application, ISingleInstanceApp {
        private static Mutex singleInstanceMutex;

        public static bool InitializeAsFirstInstance(string uniqueName) {
            // Adding the user name gives every user a separate mutex and pipe.
            var channelName = uniqueName + ":" + Environment.UserName;
            // The mutex is requested as owned, and firstInstance says whether it was newly
            // created. The static field keeps it reachable while the app runs.
            singleInstanceMutex = new Mutex(true, channelName, out var firstInstance);
            if (firstInstance) {
                // A background thread does not keep the process alive after the application exits.
                new Thread(() => ListenForArguments(channelName)) { IsBackground = true }.Start();
                return true;
            }
            try {
                using (var pipe = new NamedPipeClientStream(".", channelName, PipeDirection.Out)) {
                    // The connection waits at most 3000 ms before giving up.
                    pipe.Connect(3000);
                    using (var writer = new StreamWriter(pipe)) {
                        foreach (var arg in Environment.GetCommandLineArgs())
                            writer.WriteLine(arg);
                    }
                }
            } catch (Exception) {
                // The running instance did not answer; this start still ends.
            }
            return false;
        }

        private static void ListenForArguments(string channelName) {
            while (true) {
                using (var pipe = new NamedPipeServerStream(channelName, PipeDirection.In)) {
                    pipe.WaitForConnection();
                    // Arguments travel one per line, so an empty argument is dropped and one
                    // containing a line break is split. The first entry is the program path.
                    var args = new StreamReader(pipe).ReadToEnd()
                        .Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries).ToList();
                    // The listener runs on its own thread, so the call is queued to the
                    // application's dispatcher.
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        ((TApplication)Application.Current).SignalExternalCommandLineArgs(args)));
                }
            }
        }
    }
}
