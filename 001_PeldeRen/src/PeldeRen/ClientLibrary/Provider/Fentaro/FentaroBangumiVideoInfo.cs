/*
 * Plain data holders: FentaroBangumiVideoInfo wraps one CurrentVideoInfo, whose only member is a
 * string id, and both stay null until assigned.
 */
namespace PeldeRen.ClientLibrary.Provider.Fentaro
{

    public class FentaroBangumiVideoInfo
    {
        private CurrentVideoInfo _currentVideoInfo;
        public CurrentVideoInfo currentVideoInfo { get => _currentVideoInfo; set => _currentVideoInfo = value; }
    }

    public class CurrentVideoInfo
    {
        private string _id;
        public string id { get => _id; set => _id = value; }
    }
}
