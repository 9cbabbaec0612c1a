/*
 * A mutable holder for a description, an integer delay and an array of ShooterFile entries. Files
 * stays null until it is assigned, and the array is stored and returned by reference.
 */
namespace PeldeRen.Client.AppWindow
{
    public class ShooterResponse
    {
        private string desc;

        private int delay;

        private ShooterFile[] files;

        public string Desc
        {
            get { return desc; }
            set { desc = value; }
        }

        public int Delay
        {
            get { return delay; }
            set { delay = value; }
        }

        public ShooterFile[] Files
        {
            get { return files; }
            set { files = value; }
        }
    }
}
