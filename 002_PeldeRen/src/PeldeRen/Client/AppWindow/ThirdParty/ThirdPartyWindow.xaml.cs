/*
 * The view model is set as data context and receives the window's Close method, so it can close
 * the window itself.
 */
using Torlatro.Injection.ModernUI;

namespace PeldeRen.Client.AppWindow.ThirdParty
{
    /// <summary>
    /// ThirdPartyWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ThirdPartyWindow : InjectedModernWindow
    {
        public ThirdPartyWindow(ThirdPartyWindowViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
            viewModel.CloseAction = Close;
        }
    }
}
