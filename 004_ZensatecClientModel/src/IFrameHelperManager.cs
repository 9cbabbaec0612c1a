using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace Zensatec.ClientModel
{
    /// <summary>
    /// The main window's page frame: navigation with parameters and return values, and opening
    /// whatever file or address the user hands over.
    /// </summary>
    public interface IFrameHelperManager
    {
        FrameworkElement HomeFrame { get; set; }

        KeyEventHandler HostKeyDown { get; set; }

        Func<string, bool> IsMediaFileSupported { get; set; }

        Func<string, bool> IsCommentFileSupported { get; set; }

        Func<string, bool> IsSubtitleFileSupported { get; set; }

        /// <summary>
        /// Opens a media, comment or subtitle file or a video address; false when nothing loaded.
        /// </summary>
        Task<bool> LoadFile(string pathOrUrl);

        /// <summary>
        /// The page finds its parameter under the id in its URL fragment; onReturn gets what the
        /// page hands back through NavigateBack.
        /// </summary>
        void Navigate(string pageUrl, object parameter = null, Action<object> onReturn = null);

        T GetPageParameter<T>(int id, bool remove);

        void NavigateBack(int id, object returnValue, bool goBack);

        Task NavigateTo(string link);
    }
}
