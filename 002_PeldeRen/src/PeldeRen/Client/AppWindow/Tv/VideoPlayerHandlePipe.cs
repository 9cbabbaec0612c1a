/*
 * Declares PickMode with two choices and TimeMode with three.
 */
namespace PeldeRen.Client.AppWindow.Tv {
    public enum PickMode {
        ByComment,
        ByUser,
    }

    public enum TimeMode {
        FromStart,
        FromTime,
        Manual
    }
}
