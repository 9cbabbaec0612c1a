/*
 * A window built on InjectedModernWindow that loads its XAML-defined content when constructed and
 * closes itself from its close button's click handler.
 */
using System.Runtime.CompilerServices;
using System.Windows;
using Torlatro.Injection.ModernUI;

namespace InjectedWindows
{
	internal partial class PlatformSelectWindow : InjectedModernWindow
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public PlatformSelectWindow()
		{
			this.InitializeComponent();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void CloseButton_Click(object sender, RoutedEventArgs e)
		{
			PlatformSelectWindow.CloseWindow(this);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void CloseWindow(object value)
		{
			// The cast throws InvalidCastException if the value is not a Window, so callers must
			// pass the window itself.
			Window window = (Window)value;
			window.Close();
		}
	}
}
