/*
 * Lists the available background commands and runs a set of them asynchronously. The set defaults
 * to null, so RunCommands can be called with no arguments.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Zensatec.ClientModel
{
    public interface ICommandManager
    {
        List<IBackgroundCommand> GetAvailableCommands();
        Task RunCommands(IEnumerable<IBackgroundCommand> commands = null);
    }
}
