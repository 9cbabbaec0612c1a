// Stand-in for FirstFloor.ModernUI.Windows.Controls.ModernWindow: a window with title links above its content;
// a link runs its Command, or shows its Source in the first ModernFrame of the window.
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using FirstFloor.ModernUI.Presentation;

namespace FirstFloor.ModernUI.Windows.Controls
{
    /// <summary>
    /// This stub has only TitleLinks, whereas the real ModernWindow also has MenuLinkGroups and
    /// ContentSource, and it navigates its own content frame through them.
    /// </summary>
    public class ModernWindow : Window
    {
        public static readonly DependencyProperty TitleLinksProperty = DependencyProperty.Register(nameof(TitleLinks), typeof(LinkCollection), typeof(ModernWindow));

        static ModernWindow()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ModernWindow), new FrameworkPropertyMetadata(typeof(ModernWindow)));
        }

        public ModernWindow()
        {
            CommandBindings.Add(new CommandBinding(NavigationCommands.GoToPage, (s, e) =>
            {
                var link = (Link)e.Parameter;
                var frame = link.Command == null ? FindFrame() : null;
                if (frame != null)
                    frame.Source = link.Source;
                else
                    link.Command?.Execute(null);
            }, (s, e) => e.CanExecute = e.Parameter is Link link && (link.Command?.CanExecute(null) ?? link.Source != null)));
        }

        public LinkCollection TitleLinks
        {
            get => (LinkCollection)GetValue(TitleLinksProperty);
            set => SetValue(TitleLinksProperty, value);
        }

        ModernFrame FindFrame()
        {
            var pending = new Queue<DependencyObject>();
            pending.Enqueue(this);
            while (pending.Count > 0)
            {
                var current = pending.Dequeue();
                if (current is ModernFrame frame)
                    return frame;
                for (var i = 0; i < VisualTreeHelper.GetChildrenCount(current); i++)
                    pending.Enqueue(VisualTreeHelper.GetChild(current, i));
            }
            return null;
        }
    }
}
