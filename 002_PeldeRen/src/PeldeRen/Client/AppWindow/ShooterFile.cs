/*
 * A mutable holder pairing a link string with an extension string, with no validation or defaults,
 * so either may be null.
 */
namespace PeldeRen.Client.AppWindow
{
    public class ShooterFile
    {
        private string link;

        private string ext;

        public string Link
        {
            get { return link; }
            set { link = value; }
        }

        public string Ext
        {
            get { return ext; }
            set { ext = value; }
        }
    }
}
