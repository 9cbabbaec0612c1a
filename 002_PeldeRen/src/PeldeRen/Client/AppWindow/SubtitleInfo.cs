/*
 * A mutable record of one subtitle's title, extension, language, description and URL. Each
 * property passes straight through to its private field, so values may be null or empty and are
 * neither checked nor normalized.
 */
namespace PeldeRen.Client.AppWindow
{
    public class SubtitleInfo
    {
        private string title;

        private string extension;

        private string language;

        private string description;

        private string url;

        public string Title
        {
            get { return title; }
            set { title = value; }
        }

        public string Extension
        {
            get { return extension; }
            set { extension = value; }
        }

        public string Language
        {
            get { return language; }
            set { language = value; }
        }

        public string Description
        {
            get { return description; }
            set { description = value; }
        }

        /// <summary>
        /// The URL is kept as a raw string and is not parsed into a Uri here, so malformed values
        /// are accepted.
        /// </summary>
        public string Url
        {
            get { return url; }
            set { url = value; }
        }
    }
}
