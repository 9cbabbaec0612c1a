/*
 * Plain data holder pairing an Id and Title with a GroupingType, without change notification.
 */
namespace PeldeRen.Client.Pages.Library
{
    public class GroupingItem
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public GroupingType Type { get; set; }
    }
}
