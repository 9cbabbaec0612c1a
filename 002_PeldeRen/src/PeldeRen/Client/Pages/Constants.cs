namespace PeldeRen.Client.Pages
{
    internal static class Constants
    {
        /// <summary>
        /// The watch queue page, which lists the whole queue the home page shows the start of.
        /// </summary>
        public const string BangumiDayMorePageUrl = "/BangumiQueuePage.xaml";
    }
}
