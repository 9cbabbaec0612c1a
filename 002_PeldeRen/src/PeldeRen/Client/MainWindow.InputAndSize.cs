/*
 * Handles the main window's dialog events, sizes the window to a video, filters key presses and
 * takes dropped files. HandleDialogResult shows a ModernDialog and writes the answer back onto the
 * MessageBoxEvent for the sender to read. UpdateWindowSizeAsync adds window chrome to the video
 * size, shrinks the result to fit the current screen's working area keeping aspect ratio, then
 * centers it. OnPreviewKeyDown handles Alt+F4, F5 and Escape, then forwards other keys to the
 * frame helper, and OnDragDrop passes dropped file paths to the view model.
 */
#region 引用

using System;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using FirstFloor.ModernUI.Windows.Controls;
using PeldeRen.Client.Player;
using Torlatro.EventService;
using Torlatro.EventService.Event;
using Torlatro.Injection.ModernUI;
using Zensatec.Configuration;

#endregion

namespace PeldeRen.Client
{
    /// <summary>
    /// 弹弹Play 主窗口
    /// </summary>
    public partial class MainWindow : InjectedModernWindow
	{
		private void HandleDialogResult(MessageBoxEvent messageBoxEvent)
		{
			// ShowMessage returns a nullable bool, which the switch below maps to a
			// MessageBoxResult for the chosen button set.
			System.Nullable<bool> rstValue = ModernDialog.ShowMessage(messageBoxEvent.Message, messageBoxEvent.Title, messageBoxEvent.MessageBoxButton);
			MessageBoxButton messageBoxButton = messageBoxEvent.MessageBoxButton;
			switch(messageBoxButton)
			{
				case MessageBoxButton.OK:
				{
					// OK按钮，对话框结果固定为OK
					messageBoxEvent.MessageBoxResult = MessageBoxResult.OK;
					return;
				}
				case MessageBoxButton.OKCancel:
				{
					// OKCancel按钮，对话框结果OK或者Cancel
					messageBoxEvent.MessageBoxResult = (rstValue.GetValueOrDefault() ? MessageBoxResult.OK : MessageBoxResult.Cancel);
					return;
				}
				case MessageBoxButton.YesNoCancel:
				{
					// YesNoCancel按钮，对话框结果Yes、No或者Cancel，rstValue(是否)为True、False或者null
					if(rstValue == null)
					{
						messageBoxEvent.MessageBoxResult = MessageBoxResult.Cancel;
						return;
					}
					messageBoxEvent.MessageBoxResult = (rstValue.Value ? MessageBoxResult.Yes : MessageBoxResult.No);
					return;
				}
				case MessageBoxButton.YesNo:
				{
					// YesNo按钮，对话框结果Yes或者No，rstValue(是否)为True或者False
					messageBoxEvent.MessageBoxResult = (rstValue.GetValueOrDefault() ? MessageBoxResult.Yes : MessageBoxResult.No);
					return;
				}
			}
			// Reached only for a MessageBoxButton value outside the four cases above.
			throw new ArgumentOutOfRangeException();
		}

		private async Task UpdateWindowSizeAsync(System.Drawing.Size videoSize)
		{
			// A zero width or height leaves the window unchanged.
			if(videoSize.Width != 0 && videoSize.Height != 0)
			{
				// 获取窗口当前所在的屏幕
				System.Windows.Forms.Screen screen = System.Windows.Forms.Screen.FromHandle(new WindowInteropHelper(this).Handle);
				using(Graphics g = Graphics.FromHwnd(IntPtr.Zero))
				{
					// 获取屏幕逻辑分辨率
					double screenWidth = screen.WorkingArea.Width * 96.0 / (double)g.DpiX;
					double screenHeight = screen.WorkingArea.Height * 96.0 / (double)g.DpiX;
					double videoSizeWidth = videoSize.Width + 2;
					// Two units are added to the width, and 80 or 32 to the height depending on
					// whether the main menu is visible.
					double videoSizeHeight = videoSize.Height + (viewModel.IsMainMenuVisible ? 80 : 32);
					// When both sides overflow, the side with the larger ratio is pinned to the
					// screen. Example: a 1920x1080 area at 96 DPI and a 1920x1080 video with the
					// menu hidden give 1922x1112; 1.728 < 1.778, so the height becomes 1080 and
					// the width 1922*1080/1112 ≈ 1866.7.
					if(videoSizeWidth > screenWidth && videoSizeHeight > screenHeight)
					{
						double videoAspectRatio = videoSizeWidth / videoSizeHeight;
						double screenAspectRatio = screenWidth / screenHeight;
						if(videoAspectRatio >= screenAspectRatio)
						{
							videoSizeHeight = videoSizeHeight * screenWidth / videoSizeWidth;
							videoSizeWidth = screenWidth;
						}
						else
						{
							videoSizeWidth = videoSizeWidth * screenHeight / videoSizeHeight;
							videoSizeHeight = screenHeight;
						}
					}
					else
					{
						// When one axis overflows, it is set to the screen size and the other axis
						// is divided by the same factor.
						if(videoSizeWidth > screenWidth && videoSizeHeight <= screenHeight)
						{
							double scale = videoSizeWidth / screenWidth;
							videoSizeHeight = videoSizeHeight / scale;
							videoSizeWidth = screenWidth;
						}
						else
						{
							if(videoSizeWidth <= screenWidth && videoSizeHeight > screenHeight)
							{
								double scale2 = videoSizeHeight / screenHeight;
								videoSizeWidth = videoSizeWidth / scale2;
								videoSizeHeight = screenHeight;
							}
						}
					}
					double screenLeftPosition = screen.WorkingArea.Left * 96.0 / (double)g.DpiX;
					double screenTopPosition = screen.WorkingArea.Top * 96.0 / (double)g.DpiY;
					// Centers the window in the working area; in the example the left offset is
					// (1920-1866.7)/2 ≈ 26.7.
					double windowLeft = (screenWidth - videoSizeWidth) / 2.0;
					double windowTop = (screenHeight - videoSizeHeight) / 2.0;
					this.Left = screenLeftPosition + windowLeft;
					this.Top = screenTopPosition + windowTop;
					// Sizes within 0.01 count as equal; Width is then raised by one and restored,
					// so it still goes through a change.
					if(Math.Abs(this.Width - videoSizeWidth) < 0.01 && Math.Abs(this.Height - videoSizeHeight) < 0.01)
					{
						double tempWidth = this.Width;
						this.Width = tempWidth + 1.0;
						tempWidth = this.Width;
						this.Width = tempWidth - 1.0;
					}
					else
					{
						this.Width = videoSizeWidth;
						this.Height = videoSizeHeight;
					}
				}
			}
		}

		private async void OnPreviewKeyDown(object sender, KeyEventArgs e)
		{
			// Alt arrives as SystemKey; the flag is only read by the Alt+F4 branch.
			if(e.SystemKey == Key.LeftAlt)
			{
				this.altKeyPressed = true;
			}
			else if(e.SystemKey == Key.RightAlt)
			{
				this.altKeyPressed = true;
			}
			else if(e.SystemKey == Key.F4 && this.altKeyPressed)
			{
				// Alt+F4 closes the window only after an Alt press has been seen, and the key is
				// not forwarded.
				e.Handled = true;
				base.Close();
				return;
			}
			else if(e.Key == Key.F5)
			{
				// F5 is swallowed and not forwarded.
				e.Handled = true;
				return;
			}
			else if(e.Key == Key.Escape)
			{
				// With the boss key enabled, Escape awaits a PauseOrStop event before hiding the
				// window; the key is still forwarded below.
				if(GlobalConfig.ShortcutKey.Config.EnableBossKey)
				{
					await EventHub.Enqueue<PlayerControlEvent>("PlayerControl", PlayerControlEvent.PauseOrStop, null);
					base.Hide();
				}
			}
			// Each key that did not return above goes to the frame helper's host handler when one
			// is set.
			if(this.FrameHelperManager.HostKeyDown != null)
			{
				this.FrameHelperManager.HostKeyDown(sender, e);
			}
		}

		private async void OnDragDrop(object sender, DragEventArgs e)
		{
			// Drops that are not files give null from the as-cast and are ignored.
			string[] path = e.Data.GetData(DataFormats.FileDrop) as string[];
			if(path != null)
			{
				await this.viewModel.FileDropped(path);
			}
		}
	}
}
