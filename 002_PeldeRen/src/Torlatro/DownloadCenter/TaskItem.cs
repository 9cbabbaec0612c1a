/*
 * A download task as a bindable object. Each property with a backing field raises PropertyChanged
 * when set, and the two byte counters also raise it for the derived UncompleteSize. XmlIgnore
 * marks runtime-only state, so the saved list keeps identity, state, files, paths, sizes, progress
 * and times but drops speeds, remaining time, selection and acceleration state. TaskStatusHelper
 * and HashFilter are small predicates over one task: whether it waits for a slot, and whether its
 * Id equals a given hash.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using FirstFloor.ModernUI.Presentation;
using Newtonsoft.Json;
using Zensatec.Download;

namespace Torlatro.DownloadCenter
{
    public enum TaskType
    {
        Bt
    }

    /// <summary>
    /// One download-centre task; saved to the task list as XML, shown in the list and sent to the web host.
    /// </summary>
    public class TaskItem : NotifyPropertyChanged
    {
        private string title;
        private DownloadState downloadState;
        private long totalBytes;
        private long downloadedBytes;
        private long downloadSpeed;
        private long uploadSpeed;
        private long remainTime;
        private double progress;
        private bool isSelected;
        private bool isDeleted;
        private bool enteredAcceleration;

        /// <summary>
        /// XmlSerializer needs this parameterless constructor to rebuild tasks from the saved list.
        /// </summary>
        public TaskItem()
        {
        }

        public TaskItem(IDownloader downloader)
        {
            Downloader = downloader;
        }

        /// <summary>
        /// Neither XML nor JSON carries the downloader, so a task read back from storage has a null
        /// Downloader until one is assigned.
        /// </summary>
        [XmlIgnore, JsonIgnore]
        public IDownloader Downloader { get; set; }

        public string Id { get; set; }

        public string Title
        {
            get { return title; }
            set { title = value; OnPropertyChanged(nameof(Title)); }
        }

        public DownloadState DownloadState
        {
            get { return downloadState; }
            set { downloadState = value; OnPropertyChanged(nameof(DownloadState)); }
        }

        public TaskType Type { get; set; }

        [XmlIgnore]
        public bool IsSelected
        {
            get { return isSelected; }
            set { isSelected = value; OnPropertyChanged(nameof(IsSelected)); }
        }

        /// <summary>
        /// Unlike IsSelected, this flag is saved with the task, and IsWaitingTask leaves out tasks
        /// that have it set.
        /// </summary>
        public bool IsDeleted
        {
            get { return isDeleted; }
            set { isDeleted = value; OnPropertyChanged(nameof(IsDeleted)); }
        }

        public bool LazyLoad { get; set; }

        public string Ignore { get; set; }

        public List<DownloadingFileInfo> Files { get; set; }

        public string SavePath { get; set; }

        /// <summary>
        /// The folder that holds the task's files: that of the first file, else the save path.
        /// </summary>
        [XmlIgnore]
        public string ContainingFolder
        {
            get
            {
                // Example: a first file at C:\dl\show\01.mkv gives C:\dl\show. A relative first
                // path, a null path, or a null or empty Files list falls back to SavePath.
                var first = Files?.FirstOrDefault()?.FilePath;
                return Path.IsPathRooted(first ?? "") ? Path.GetDirectoryName(first) : SavePath;
            }
        }

        public DateTime? CreatedTime { get; set; }

        public DateTime? FirstFinishTime { get; set; }

        public DateTime? UpdatedTime { get; set; }

        public long TotalBytes
        {
            get { return totalBytes; }
            // UncompleteSize has no setter, so both byte setters raise its change as well; without
            // that, bound views would keep showing a stale remainder.
            set { totalBytes = value; OnPropertyChanged(nameof(TotalBytes)); OnPropertyChanged(nameof(UncompleteSize)); }
        }

        public long DownloadedBytes
        {
            get { return downloadedBytes; }
            set { downloadedBytes = value; OnPropertyChanged(nameof(DownloadedBytes)); OnPropertyChanged(nameof(UncompleteSize)); }
        }

        [XmlIgnore]
        public long DownloadSpeed
        {
            get { return downloadSpeed; }
            set { downloadSpeed = value; OnPropertyChanged(nameof(DownloadSpeed)); }
        }

        [XmlIgnore]
        public long UploadSpeed
        {
            get { return uploadSpeed; }
            set { uploadSpeed = value; OnPropertyChanged(nameof(UploadSpeed)); }
        }

        [XmlIgnore]
        public long RemainTime
        {
            get { return remainTime; }
            set { remainTime = value; OnPropertyChanged(nameof(RemainTime)); }
        }

        public double Progress
        {
            get { return progress; }
            set { progress = value; OnPropertyChanged(nameof(Progress)); }
        }

        /// <summary>
        /// Example: 1000 total and 250 downloaded gives 750. It is not clamped, so it goes negative
        /// whenever DownloadedBytes exceeds TotalBytes.
        /// </summary>
        public long UncompleteSize => TotalBytes - DownloadedBytes;

        public bool EnableAcceleration { get; set; }

        [XmlIgnore]
        public bool EnteredAcceleration
        {
            get { return enteredAcceleration; }
            set { enteredAcceleration = value; OnPropertyChanged(nameof(EnteredAcceleration)); }
        }
    }

    internal static class TaskStatusHelper
    {
        /// <summary>
        /// A task waits for a free slot when it is Stopped (queued or restored) and not deleted.
        /// </summary>
        public static bool IsWaitingTask(TaskItem task)
        {
            // Example: a Stopped task with IsDeleted false is waiting. The same task once deleted,
            // or a task in any other state, is not.
            return task.DownloadState == DownloadState.Stopped && !task.IsDeleted;
        }
    }

    internal class HashFilter
    {
        public string hash;

        public bool MatchesHash(TaskItem task)
        {
            // The comparison ignores letter case, so ids that differ only in case match. A null
            // hash matches only a null Id.
            return string.Equals(task.Id, hash, StringComparison.OrdinalIgnoreCase);
        }
    }
}
