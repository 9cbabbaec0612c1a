/*
 * Declares AddBtWindowDialogResult with three outcomes and TaskSortType with five sort keys.
 */
namespace Torlatro.DownloadCenter {
    public enum AddBtWindowDialogResult {
        Ok,
        Cancel,
        StreamVideo
    }

    public enum TaskSortType {
        Time,
        Status,
        Type,
        Name,
        Size
    }
}
