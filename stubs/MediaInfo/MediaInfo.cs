// Stands in for the MediaInfo library's .NET wrapper (class MediaInfo, StreamKind, InfoKind).
// A plain stand-in: without the native library no file is opened, so no stream is counted and
// every field and report is empty.
namespace MediaInfo
{
    public enum StreamKind
    {
        General,
        Video,
        Audio,
        Text,
        Other,
        Image,
        Menu
    }

    public enum InfoKind
    {
        Name,
        Text,
        Measure,
        Options,
        NameText,
        MeasureText,
        Info,
        HowTo
    }

    public class MediaInfo
    {
        public int Open(string fileName) => 0;

        public void Close()
        {
        }

        public string Inform() => string.Empty;

        public int Count_Get(StreamKind streamKind) => 0;

        public string Get(StreamKind streamKind, int streamNumber, string parameter, InfoKind kindOfInfo) => string.Empty;
    }
}
