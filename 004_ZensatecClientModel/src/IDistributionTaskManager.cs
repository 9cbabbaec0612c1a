/*
 * Runs one asynchronous task and reports its result as a boolean.
 */
using System.Threading.Tasks;

namespace Zensatec.ClientModel
{
    public interface IDistributionTaskManager
    {
        Task<bool> ExecuteEpTask();
    }
}
