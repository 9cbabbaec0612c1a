namespace PeldeRen.Client.AppWindow.Tv
{
    /// <summary>
    /// Define a pair of hour and its detail time
    /// </summary>
    public class HourTimePair
    {
        /// <summary>
        /// Hour value
        /// </summary>
        public int Hour { get; set; }
        /// <summary>
        /// Detail time value
        /// </summary>
        public string Time { get; set; }
        /// <summary>
        /// Instantiate hour-time pair
        /// </summary>
        /// <param name="hour"> Hour value</param>
        /// <param name="time">Detail time value</param>
        public HourTimePair(int hour, string time)
        {
            // Both values are stored as given with no checks, so any hour number and a null or
            // empty time are kept unchanged.
            this.Hour = hour;
            this.Time = time;
        }
    }
}
