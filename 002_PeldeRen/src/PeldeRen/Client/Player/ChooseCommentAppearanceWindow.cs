/*
 * A dialog that edits a comment item's position mode, message text and colour. The constructor
 * fixes a palette of 22 colours before the XAML is built. On Loaded the controls are filled from
 * the item and the palette, and the preview follows the list selection. Save copies the controls
 * back onto the item passed in and closes the dialog, while Restore only resets controls.
 */
using Zensatec.Configuration;
using Zensatec.Player;
using FirstFloor.ModernUI.Windows.Controls;
using Torlatro.DmEngine;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace PeldeRen.Client.Player
{
	/// <summary>
	/// Interaction logic for ChooseCommentAppearanceWindow.xaml
	/// </summary>
	public partial class ChooseCommentAppearanceWindow : ModernWindow
	{
		private readonly DmItem _currentComment;
		/// <summary>
		/// These are the colours shown in the list, and the stored comment colour can only be
		/// selected if it equals one of these entries.
		/// </summary>
		private Color[] _defaultColor;
		public ChooseCommentAppearanceWindow(DmItem currentComment)
		{
			_currentComment = currentComment;
			_defaultColor = new Color[] {
				Color.FromRgb(164, 196, 0), // lime
				Color.FromRgb(96, 169, 23), // green
				Color.FromRgb(0, 138, 0), // emerald
				Color.FromRgb(0, 171, 169),  // teal
				Color.FromRgb(27, 161, 226), // cyan 
				Color.FromRgb(0, 80, 239),  // cobalt
				Color.FromRgb(106, 0, 255), // indigo
				Color.FromRgb(170, 0, 255),   // violet
				Color.FromRgb(244, 114, 208),   // pink
				Color.FromRgb(216, 0, 115),  // magenta
				Color.FromRgb(162, 0, 37),  // crimson
				Color.FromRgb(229, 20, 0), // red
				Color.FromRgb(250, 104, 0), // orange
				Color.FromRgb(240, 163, 10), // amber
				Color.FromRgb(227, 200, 0), // yellow
				Color.FromRgb(130, 90, 44), // brown
				Color.FromRgb(109, 135, 100), // olive
				Color.FromRgb(100, 118, 135), // steel
				Color.FromRgb(118, 96, 138), // mauve
				Color.FromRgb(135, 121, 78), // taupe
				Color.FromRgb(0, 0, 0), // black
				Color.FromRgb(255, 255, 255), // white
			};
			// The palette is filled before InitializeComponent, and the Loaded handler that reads
			// it runs later.
			InitializeComponent();
		}

		private void ModernWindow_Loaded(object sender, RoutedEventArgs e)
		{
			// The preview font comes from the global comment configuration, not from the item.
			this.PreviewTextBlock.FontFamily = new FontFamily(GlobalConfig.CommentAppearance.Config.FontFamily);
			this.ColorListBox.ItemsSource = new System.Collections.ObjectModel.ObservableCollection<Color>(this._defaultColor);
			// Any mode other than these three falls back to Normal, so saving such an item
			// rewrites its mode as Normal.
			switch (this._currentComment.Mode)
			{
				case TextMode.Normal:
					this.NormalRadioButton.IsChecked = true; break;
				case TextMode.Top:
					this.TopRadioButton.IsChecked = true; break;
				case TextMode.Bottom:
					this.BottomRadioButton.IsChecked = true; break;
				default:
					this.NormalRadioButton.IsChecked = true; break;
			}
			this.CommentTextBox.Text = this._currentComment.Message;
			// The int colour is converted and matched against the palette by Color value equality,
			// and the type check below covers the case where nothing ends up selected.
			this.ColorListBox.SelectedItem = this._currentComment.Color.ToColor();
			if (this.ColorListBox.SelectedItem is Color)
				this.PreviewTextBlock.Foreground = new SolidColorBrush((Color)this.ColorListBox.SelectedItem);
		}

		private void ColorListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (this.ColorListBox.SelectedItem is Color)
				this.PreviewTextBlock.Foreground = new SolidColorBrush((Color)this.ColorListBox.SelectedItem);
		}

		private void SaveButton_Click(object sender, RoutedEventArgs e)
		{
			// Radio buttons map back to modes in the same order used on Loaded, with Normal as the
			// fallback when none is checked.
			if (this.NormalRadioButton.IsChecked == true)
			{
				this._currentComment.Mode = TextMode.Normal;
			}
			else if (this.TopRadioButton.IsChecked == true)
			{
				this._currentComment.Mode = TextMode.Top;
			}
			else if (this.BottomRadioButton.IsChecked == true)
			{
				this._currentComment.Mode = TextMode.Bottom;
			}
			else
			{
				this._currentComment.Mode = TextMode.Normal;
			}
			// With no colour selected, the item keeps its previous colour instead of being
			// overwritten.
			if (this.ColorListBox.SelectedItem is Color)
				this._currentComment.Color = ((Color)this.ColorListBox.SelectedItem).ToInt32();
			this._currentComment.Message = this.CommentTextBox.Text;
			this.Close();
		}

		private void RestoreButton_Click(object sender, RoutedEventArgs e)
		{
			// This resets the controls only, so the item stays unchanged until Save and the
			// message text is left as typed.
			this.NormalRadioButton.IsChecked = true;
			// The default colour is read from global configuration in int form and converted the
			// same way as the item's colour.
			this.ColorListBox.SelectedItem = GlobalConfig.CommentAppearance.Config.DefaultSendingColor.ToColor();
		}
	}
}
