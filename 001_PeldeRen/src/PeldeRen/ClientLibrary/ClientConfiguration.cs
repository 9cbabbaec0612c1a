/*
 * Holds process-wide client settings in a single instance reached through Current: the proxy, the
 * API endpoint, a second endpoint, the User-Agent and a string dictionary of provider settings.
 * Setters raise PropertyChanged with their own property name so listeners can react. Dictionary
 * changes go through UpdateConfig, which reports them under ProviderConfig. Only CasEndPoint skips
 * the event when the new value equals the old one.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Net;
using System.Net.Http;
using System.Runtime.CompilerServices;
using PeldeRen.ClientLibrary.Annotations;
using JetBrains.Annotations;

namespace PeldeRen.ClientLibrary
{
    public class ClientConfiguration : INotifyPropertyChanged
    {
        private WebProxy _proxy;
        private string _endPoint;
        private string _userAgent;

        /// <summary>
        /// Created eagerly when the type is first used. The private constructor keeps this the only
        /// instance.
        /// </summary>
        private static readonly ClientConfiguration Instance = new ClientConfiguration();
        /// <summary>
        /// Exposed read-only through ProviderConfig, and only UpdateConfig writes to it.
        /// </summary>
        private readonly Dictionary<string, string> _providerConfig;

        private ClientConfiguration()
        {
            _providerConfig = new Dictionary<string, string>();
        }



        public static ClientConfiguration Current => Instance;

        /// <summary>
        /// 访问网络时使用的代理服务器。
        /// </summary>
        /// <value>
        /// 指定一个<see cref="WebProxy"/>类型的对象，该对象包含要使用的代理服务器。若此属性为
        /// <c>null</c>，则使用默认的代理服务器。
        /// </value>
        public WebProxy Proxy
        {
            get => _proxy;
            set
            {
                _proxy = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// 弹弹play的API终结点URI。
        /// </summary>
        public string EndPoint
        {
            get => _endPoint;
            set
            {
                _endPoint = value;
                OnPropertyChanged();
            }
        }

        private string _casEndPoint;
        public string CasEndPoint
        {
            get => _casEndPoint;
            set
            {
                // Strings compare by value, so assigning an equal string raises no event.
                if (value == _casEndPoint) return;
                _casEndPoint = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// 访问终结点时所使用的User-Agent标识符。
        /// </summary>
        /// <value>
        /// 当前应用程序访问弹弹play时所使用的“User-Agent”标识符。
        /// </value>
        public string UserAgent
        {
            get => _userAgent;
            set
            {
                _userAgent = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// 数据提供器的配置键值对。
        /// </summary>
        public IReadOnlyDictionary<string, string> ProviderConfig => _providerConfig;

        /// <summary>
        /// Adds the key or overwrites its existing value; a null key throws. The event fires even
        /// when the value is unchanged.
        /// </summary>
        public void UpdateConfig(string key, string value)
        {
            _providerConfig[key] = value;
            OnPropertyChanged(nameof(ProviderConfig));
        }


        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName]string propertyName = null)
        {
            // With no subscribers the null-conditional call does nothing. The compiler fills
            // propertyName with the calling member's name.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
