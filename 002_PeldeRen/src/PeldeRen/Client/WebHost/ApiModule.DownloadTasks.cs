/*
 * Web API handlers that find a download task by the request's taskId in the shared download-center
 * view model, act on it, and return the task as JSON with status OK, or null when no task matches.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Torlatro.DownloadCenter;
using Torlatro.Injection;
using Nancy;

namespace PeldeRen.Client.WebHost
{
    public partial class ApiModule : NancyModule
    {
        public async Task<Object> RefreshTask(dynamic o)
        {
            var taskId = o.taskId;

            var dlcvm = InjectionContext.Default.GetObject<DownloadCenterViewModel>();

            // taskId is dynamic, so this comparison is resolved at runtime against each task's Id.
            TaskItem task = dlcvm.AllTasks.FirstOrDefault(t => t.Id == taskId);
            if (task != null)
            {
                dlcvm.RefreshSingleTaskStatus(task, false);
            }

            return Response.AsJson(task, HttpStatusCode.OK);
        }

        public async Task<Object> StopTask(dynamic o)
        {
            var taskId = o.taskId;
            string command = o.command.ToString();

            var dlcvm = InjectionContext.Default.GetObject<DownloadCenterViewModel>();

            TaskItem task = dlcvm.AllTasks.FirstOrDefault(t => t.Id == taskId);
            if (task != null)
            {
                // Commands match exactly and case-sensitively; any other value changes nothing but
                // still returns the task.
                if (command == "start")
                {
                    dlcvm.StartCommand.Execute(task);
                }
                else if (command == "pause")
                {
                    dlcvm.PauseCommand.Execute(task);
                }
                else if (command == "delete")
                {
                    // The file is deleted only when the query value is exactly "true".
                    var deleteFile = Request.Query.deleteFile == "true";
                    dlcvm.RemoveTasksAsync(task, true, deleteFile);
                }
            }

            return Response.AsJson(task, HttpStatusCode.OK);
        }
    }
}
