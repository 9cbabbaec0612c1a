/*
 * Plain holder for two string values, middle and middle2, each stored in a private field and read
 * or set without checks; both stay null until assigned.
 */
namespace PeldeRen.Client.Pages.Live
{
    public class RtmpMultiBitrate
    {
        private string middleValue;
        private string middle2Value;

        public string middle
        {
            get
            {
                return middleValue;
            }
            set
            {
                middleValue = value;
            }
        }

        public string middle2
        {
            get
            {
                return middle2Value;
            }
            set
            {
                middle2Value = value;
            }
        }
    }
}
