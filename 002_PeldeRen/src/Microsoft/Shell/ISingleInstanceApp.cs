/*
 * Declares one method taking command-line argument strings and returning a bool.
 */
using System.Collections.Generic;

namespace Microsoft.Shell {
    public interface ISingleInstanceApp {
        bool SignalExternalCommandLineArgs(IList<string> args);
    }
}
