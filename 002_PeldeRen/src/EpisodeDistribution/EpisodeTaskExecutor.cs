/*
 * Runs one episode distribution task by getting a task request from the episode task service and
 * passing it back to that same service to process.
 */
#pragma warning disable 1591

namespace EpisodeDistribution
{
    using System.CodeDom.Compiler;

    using System.Threading.Tasks;
        using Zensatec.ClientModel;
using PeldeRen.ClientLibrary.Service;
using Torlatro.Injection;


internal class EpisodeTaskExecutor  : GeneralInjected, IDistributionTaskManager {
        public Task<bool> ExecuteEpTask()
        {

                var service = ServiceFactory.EpTaskService;
                // Result blocks until the request is available, so the returned task only covers
                // the processing step.
                var request = service.GetTaskRequest().Result;
                return service.ProcessTask(request);
        }

        public EpisodeTaskExecutor()
        {
            this.Inject();
        }


    }



}
