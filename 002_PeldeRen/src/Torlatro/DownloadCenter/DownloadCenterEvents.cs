using Torlatro.EventService;

namespace Torlatro.DownloadCenter
{
    /// <summary>
    /// Asks the download centre to add a magnet link without a dialog; the handler fills the results.
    /// </summary>
    public class AddDownloadTaskEvent : EventBase
    {
        public override string Identify => "OnAddDownloadTask";

        public string MagnetUrl { get; set; }

        public string SavePath { get; set; }

        public bool SkipIfTaskExists { get; set; }

        public bool IsSuccess { get; set; }

        public TaskItem CreatedTaskItem { get; set; }
    }

    /// <summary>
    /// Sent as "OnTaskReady" once a task was created from an event.
    /// </summary>
    public class TaskCreatedEvent
    {
        public object Payload { get; set; }

        public string TaskId { get; set; }
    }

    /// <summary>
    /// Key of the start-up link handed to the download centre.
    /// </summary>
    public static class TagEvents
    {
        public const string EvtLoadFentaRo = "RequestCancelTask";
    }
}
