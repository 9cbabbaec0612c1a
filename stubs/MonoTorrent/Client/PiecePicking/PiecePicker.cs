// Stands in for MonoTorrent's piece pickers; with no peers there is no piece to pick.
namespace MonoTorrent.Client.PiecePicking
{
    public abstract class PiecePicker
    {
    }

    public class StandardPicker : PiecePicker
    {
    }

    public class PriorityPicker : PiecePicker
    {
        public PriorityPicker(PiecePicker basePicker)
        {
        }
    }
}
