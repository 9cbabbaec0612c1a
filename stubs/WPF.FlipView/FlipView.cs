// Stand-in for WPF.FlipView.FlipView: shows the selected item through ItemTemplate and flips with SelectedIndex.
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls.Primitives;

[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]

namespace WPF.FlipView
{
    /// <summary>
    /// No next/previous buttons or slide animation here; the library's control draws both.
    /// </summary>
    public class FlipView : Selector
    {
        static FlipView()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(FlipView), new FrameworkPropertyMetadata(typeof(FlipView)));
        }

        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            if (SelectedIndex < 0 && Items.Count > 0)
                SelectedIndex = 0;
        }
    }
}
