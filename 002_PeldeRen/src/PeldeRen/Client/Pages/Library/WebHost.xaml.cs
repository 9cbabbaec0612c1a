/*
 * WPF page that binds to its own WebHostViewModel, refreshes that model's status on every load,
 * and copies the preview link to the clipboard before showing a confirmation message.
 */
using System.Windows.Controls;
using System.Windows;
using Torlatro.EventService.Event;
using Torlatro.EventService;

namespace PeldeRen.Client.Pages.Library
{
	/// <summary>
	/// WebHost.xaml 的交互逻辑
	/// </summary>
	public partial class WebHost : Page
	{
		private readonly WebHostControl.WebHostViewModel Host;

		public WebHost()
		{
			InitializeComponent();
			Host = new WebHostControl.WebHostViewModel();
			DataContext = Host;
		}

		private void Page_Loaded(object sender, RoutedEventArgs e)
		{
			Host.RefreshStatus();
		}

		private void CopyToLinkButton_Click(object sender, RoutedEventArgs e)
		{
			// An empty string replaces null, since Clipboard.SetText rejects null.
			Clipboard.SetText(PreviewUrlTextBox.Text ?? string.Empty);
			new MessageBoxEvent(Client.Properties.Resources.WebHost_LinkCopied, Client.Properties.Resources.Page_Information, MessageBoxButton.OK).Invoke(null);
		}
	}
}
