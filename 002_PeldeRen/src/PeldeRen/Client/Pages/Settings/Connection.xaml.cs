using System.Windows;
using System.Windows.Controls;

using UpdateSettings;

namespace PeldeRen.Client.Pages.Settings
{
    /// <summary>
    /// Connection.xaml 的交互逻辑
    /// </summary>
    public partial class Connection : UserControl
    {
        #region Feilds
        #endregion
        
        #region Constructor and destructor

        /// <summary>
        /// Initializes a new instance of the <see cref="Connection"/> class.
        /// </summary>
        public Connection()
        {
            InitializeComponent();
            // Each Connection page creates its own UpdateSettingsViewModel; each saves only the
            // setting that changed, so it keeps what the service page wrote. Markup bindings
            // resolve against this data context once it is set.
            this.DataContext = new UpdateSettingsViewModel();
        }
        #endregion
        
    }
}
