using Torlatro.Injection.ModernUI;

namespace PeldeRen.Client.AppWindow
{
    /// <summary>
    /// Data context of the subtitle search window; its view binds none of its members yet.
    /// </summary>
    internal class SubtitleSearchViewModel : InjectedNotifyPropertyChanged
    {
    }
}
