/*
 * Holds one recent-play entry for a homepage view to bind to, and raises change notifications only
 * for the file name and the image path.
 */
using FirstFloor.ModernUI.Presentation;
using System.Windows.Input;

namespace PeldeRen.Client.Pages.Homepage
{
    public class RecentPlayViewObject : NotifyPropertyChanged
    {
        private string imageFilePath;
        private string fileName;
        private string filePath;
        private string time;
        private ICommand playCommand;

        /// <summary>
        /// Setting this raises no notification, so a bound view keeps whatever value it first read.
        /// </summary>
        public string FilePath
        {
            get { return filePath; }
            set { filePath = value; }
        }

        public string FileName
        {
            get { return fileName; }
            // The literal must match the property name, or bindings on FileName will not refresh.
            set { fileName = value; OnPropertyChanged("FileName"); }
        }
        public string Time
        {
            get { return time; }
            set { time = value; }
        }

        public string ImageFilePath
        {
            get { return imageFilePath; }
            set { imageFilePath = value; OnPropertyChanged("ImageFilePath"); }
        }

        /// <summary>
        /// Raises no notification either, so assign the command before the view binds to it.
        /// </summary>
        public ICommand PlayCommand
        {
            get { return playCommand; }
            set { playCommand = value; }
        }

        public RecentPlayViewObject()
        {
        }
    }
}
