/*
 * Holds a resolved stream address, its processing mode and a room id label. The constructor sets
 * all three, and each can be changed later.
 */
namespace StreamModels
{
    class StreamInfo
    {
        private string url;
        private ProcessingOptions.ProcessOptions source;
        private string label;

        public string GetUrl()
        {
            return url;
        }
        public void SetUrl(string value)
        {
            url = value;
        }
        public ProcessingOptions.ProcessOptions Source
        {
            get { return source; }
            set { source = value; }
        }
        public string GetLabel()
        {
            return label;
        }
        public void SetLabel(string value)
        {
            label = value;
        }
        /// <summary>
        /// The id argument is stored as the label and may be null, as it is for unrecognised
        /// addresses.
        /// </summary>
        public StreamInfo(string url, ProcessingOptions.ProcessOptions source, string id)
        {
            SetUrl(url);
            Source = source;
            SetLabel(id);
        }
    }
}
