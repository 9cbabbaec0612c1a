/*
 * A settings page that lists comment providers with enable and proxy toggles, and saves those
 * choices to the global provider configuration. On construction, the view model gets every
 * provider from ThirdPartyManager and matches each one to a saved setting by display name. A
 * provider with no saved setting starts enabled with no proxy. ApplyCommand writes the whole list
 * back as a new settings array, saves it and clears each item's ValueChanged flag.
 */
using Zensatec.ClientModel;
using Zensatec.Configuration;
using Zensatec.Provider;
using FirstFloor.ModernUI.Presentation;
using Torlatro.Injection;
using Torlatro.Injection.ModernUI;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;

namespace PeldeRen.Client.Pages.Settings
{
    /// <summary>
    /// Provider.xaml 的交互逻辑
    /// </summary>
    public partial class Provider : UserControl
    {
        public Provider()
        {
            InitializeComponent();
            DataContext = new ProviderViewModel();
        }
    }


    public class ProviderViewModel : InjectedNotifyPropertyChanged
    {
        [Inject]
        public IThirdPartyManager ThirdPartyManager { get; set; }

        public ObservableCollection<ProviderInfo> ProviderList
        {
            get { return providerList; }
            set
            {
                providerList = value;
                OnPropertyChanged("ProviderList");
            }
        }

        public System.Windows.Input.ICommand ApplyCommand { get; set; }

        public ProviderViewModel()
        {
            // Replaces the saved array with one entry per listed provider; Disabled is stored as
            // the inverse of IsEnabled.
            ApplyCommand = new RelayCommand(e =>
            {
                Zensatec.Configuration.GlobalConfig.Provider.Config.Providers = ProviderList.Select(pi => new ProviderSetting
                {
                    Name = pi.ProviderName,
                    Disabled = !pi.IsEnabled,
                    UseProxy = pi.UseProxy
                }).ToArray();
                GlobalConfig.Provider.Save();
                // Cleared only after Save, so the items read as unchanged once their values are
                // stored.
                foreach (ProviderInfo prov in ProviderList)
                {
                    prov.ValueChanged = false;
                }
            });
            // When nothing has been saved yet, Providers is null; an empty array makes every
            // provider fall back to the defaults.
            var providerSettings = Zensatec.Configuration.GlobalConfig.Provider.Config.Providers ?? new ProviderSetting[] { };
            // ThirdPartyManager is read inside the constructor, so it must already be set when
            // this runs.
            ProviderList = new ObservableCollection<ProviderInfo>(ThirdPartyManager.GetAllProviders(false).Select(provider =>
            {
                // Matching ignores case; if several settings share a name, FirstOrDefault takes
                // the first.
                var setting = providerSettings.FirstOrDefault(ps => ps.Name.Equals( provider.DisplayName, System.StringComparison.CurrentCultureIgnoreCase));
                var pi = new ProviderInfo()
                {
                    ProviderName = provider.DisplayName,
                    IsEnabled = (setting == null) || !setting.Disabled,
                    Description = GetDescription(provider),
                    UseProxy = setting == null ? false : setting.UseProxy,
                    InternalName = provider.GetType().Name,
                    Version = provider.Version.ToString()
                };
                return pi;
            }));
            foreach (ProviderInfo prov in ProviderList)
            {
                prov.ValueChanged = false;
            }
        }

        private string GetDescription(ICommentProvider provider)
        {
            var descAttributes = provider.GetType().GetCustomAttributes(typeof(DescriptionAttribute), true);
            // Inherited attributes count too; with none, the description is an empty string.
            if (!descAttributes.Any()) { return ""; }
            return ((DescriptionAttribute)descAttributes[0]).Description;
        }

        private ObservableCollection<ProviderInfo> providerList;
    }
}
