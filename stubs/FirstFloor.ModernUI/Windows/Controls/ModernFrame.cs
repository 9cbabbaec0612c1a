// Stand-in for FirstFloor.ModernUI.Windows.Controls.ModernFrame: shows the XAML page at Source, keeps a back
// stack and calls the IContent callbacks; the text after '#' is handed to the page as its fragment.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using FirstFloor.ModernUI.Windows.Navigation;

namespace FirstFloor.ModernUI.Windows.Controls
{
    public class ModernFrame : ContentControl
    {
        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register(nameof(Source), typeof(Uri), typeof(ModernFrame),
            new PropertyMetadata((o, e) => ((ModernFrame)o).Navigate((Uri)e.OldValue, (Uri)e.NewValue)));

        readonly Stack<Uri> history = new Stack<Uri>();
        readonly Dictionary<string, object> contentCache = new Dictionary<string, object>();
        NavigationType pendingType = NavigationType.New;
        bool isResetSource;

        public ModernFrame()
        {
            CommandBindings.Add(new CommandBinding(NavigationCommands.GoToPage,
                (s, e) => Source = e.Parameter as Uri ?? new Uri(e.Parameter.ToString(), UriKind.RelativeOrAbsolute),
                (s, e) => e.CanExecute = e.Parameter != null));
            CommandBindings.Add(new CommandBinding(NavigationCommands.BrowseBack,
                (s, e) =>
                {
                    pendingType = NavigationType.Back;
                    Source = history.Peek();
                },
                (s, e) => e.CanExecute = history.Count > 0));
        }

        public Uri Source
        {
            get => (Uri)GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }

        /// <summary>
        /// This stub raises no Navigating, Navigated or NavigationFailed events of its own, whereas
        /// the real ModernFrame raises them around each navigation.
        /// </summary>
        void Navigate(Uri oldValue, Uri newValue)
        {
            if (isResetSource)
                return;
            var navigationType = pendingType;
            pendingType = NavigationType.New;

            var cancelArgs = new NavigatingCancelEventArgs();
            (Content as IContent)?.OnNavigatingFrom(cancelArgs);
            if (cancelArgs.Cancel)
            {
                isResetSource = true;
                SetCurrentValue(SourceProperty, oldValue);
                isResetSource = false;
                return;
            }
            if (navigationType == NavigationType.Back)
                history.Pop();
            else if (oldValue != null)
                history.Push(oldValue);

            var fragment = GetFragment(newValue);
            if (oldValue != null && newValue != null && RemoveFragment(oldValue) == RemoveFragment(newValue))
            {
                (Content as IContent)?.OnFragmentNavigation(new FragmentNavigationEventArgs { Fragment = fragment });
                return;
            }

            object newContent = null;
            if (newValue != null)
            {
                var page = RemoveFragment(newValue);
                if (!contentCache.TryGetValue(page, out newContent))
                    contentCache[page] = newContent = Application.LoadComponent(new Uri(page, UriKind.Relative));
            }
            var oldContent = Content as IContent;
            Content = newContent;
            var args = new NavigationEventArgs { NavigationType = navigationType };
            oldContent?.OnNavigatedFrom(args);
            if (newContent is IContent content)
            {
                content.OnNavigatedTo(args);
                if (fragment != null)
                    content.OnFragmentNavigation(new FragmentNavigationEventArgs { Fragment = fragment });
            }
        }

        static string RemoveFragment(Uri uri)
        {
            var text = uri.IsAbsoluteUri ? uri.AbsolutePath : uri.OriginalString;
            var index = text.IndexOf('#');
            return index < 0 ? text : text.Substring(0, index);
        }

        static string GetFragment(Uri uri)
        {
            var text = uri?.OriginalString;
            var index = text?.IndexOf('#') ?? -1;
            return index < 0 ? null : text.Substring(index + 1);
        }
    }
}
