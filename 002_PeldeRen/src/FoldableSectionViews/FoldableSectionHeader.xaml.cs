/*
 * Wraps a content control under a header that shows a title and opens a context menu on mouse up,
 * whose fold item hides or shows the content. The content may supply its own title through
 * ITitleProvider and its own header background through IBackgroundProvider; otherwise the plain
 * title and the default background remain.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BrushProviders;
using Resources2;
using TitleProviders;

namespace FoldableSectionViews
{
    internal partial class FoldableSectionHeader : UserControl
    {
        public FoldableSectionHeader(UserControl content, string title)
        {
            InitializeComponent();
            // The menu header is the resource string with that id with the title appended.
            TitleMenuItem.Header = GetResourceString(33580) + title;
            ITitleProvider titleProvider = content as ITitleProvider;
            TitleTextBlock.Text = titleProvider != null ? titleProvider.GetTitle(title) : title;
            IBackgroundProvider backgroundProvider = content as IBackgroundProvider;
            if (backgroundProvider != null)
            {
                BackgroundBorder.Background = backgroundProvider.BackgroundBrush;
            }
            HostBorder.Child = content;
        }

        /// <summary>
        /// Opens the attached menu on any mouse button release.
        /// </summary>
        private void MenuTextBlock_MouseUp(object sender, MouseButtonEventArgs e)
        {
            (sender as TextBlock).ContextMenu.IsOpen = true;
        }

        private void FoldMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Any state other than Visible, whether Collapsed or Hidden, counts as folded, so a
            // click expands it.
            if (HostBorder.Visibility != Visibility.Visible)
            {
                HostBorder.Visibility = Visibility.Visible;
                // The header shows the resource string for the action the next click will take.
                FoldMenuItem.Header = GetResourceString(33600);
            }
            else
            {
                HostBorder.Visibility = Visibility.Collapsed;
                FoldMenuItem.Header = GetResourceString(33592);
            }
        }

        private static string GetResourceString(int id)
        {
            return StringResources.GetString(id);
        }
    }
}
