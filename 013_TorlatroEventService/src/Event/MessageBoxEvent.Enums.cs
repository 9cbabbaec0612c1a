/*
 * Message box button sets and their results, with explicit values that leave gaps, such as 2.
 */
namespace Torlatro.EventService.Event
{
    public enum MessageBoxEventButton
    {
        OK,
        OKCancel,
        YesNoCancel = 3,
        YesNo = 4,
    }

    public enum MessageBoxEventResult
    {
        None,
        OK = 1,
        Cancel = 2,
        Yes = 6,
        No = 7,
    }
}
