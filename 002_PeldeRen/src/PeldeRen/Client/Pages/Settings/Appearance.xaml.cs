using System.Windows.Controls;

namespace PeldeRen.Client.Pages.Settings
{
	/// <summary>
	/// Interaction logic for Appearance.xaml
	/// </summary>
	public partial class Appearance : UserControl
	{
		/// <summary>
		/// Has no logic of its own; the content comes from the XAML.
		/// </summary>
		public Appearance ()
		{
			InitializeComponent();
		}
	}
}
