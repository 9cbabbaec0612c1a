/*
 * Exposes one process-wide ConfigurationManager per settings type. All of them read and write XML
 * files in a Config folder under the current directory, captured when the class is first
 * initialized. Managers are created on first access in one of three ways: a plain null check on a
 * volatile field, a null check under a dedicated lock for Filter and User, or a Lazy with
 * ExecutionAndPublication for WebHost, Provider, Guide and Library. The first two kinds call Load
 * at once, while the Lazy ones wait to read the file until their Config is first read.
 */
using System;
using System.IO;
using System.Threading;
using Zensatec.Entity;

namespace Zensatec.Configuration
{
    public static class GlobalConfig
    {
        private static readonly string m_baseDirectory;
        private static volatile ConfigurationManager<CommentAppearanceSettings> m_commentAppearance;
        private static volatile ConfigurationManager<AppearanceSettings> m_appearance;
        private static volatile ConfigurationManager<VideoSettings> m_video;
        private static volatile ConfigurationManager<ShortcutKeySettings> m_shortcutKey;
        private static volatile ConfigurationManager<ConnectionSettings> m_connection;
        private static readonly Lazy<ConfigurationManager<WebHostSettings>> m_webHost;
        private static volatile ConfigurationManager<FilterSettings> m_filter;
        /// <summary>
        /// The lock objects for Filter and User are created in the static constructor, so they
        /// exist before any getter can run.
        /// </summary>
        private static readonly object m_filterLocker;
        private static volatile ConfigurationManager<UserSettings> m_user;
        private static readonly object m_userLocker;
        private static ConfigurationManager<SaveScreenSettings> m_saveScreen;
        private static readonly Lazy<ConfigurationManager<ProviderSettings>> m_provider;
        private static readonly Lazy<ConfigurationManager<GuideSettings>> m_guide;
        private static readonly Lazy<ConfigurationManager<LibrarySettings>> m_library;

        static GlobalConfig()
        {
            // Overwritten at the end of this constructor. The Lazy factories below read this field
            // when they run, not when they are built, so they see the final Config path.
            m_baseDirectory = "";

            m_webHost = new Lazy<ConfigurationManager<WebHostSettings>>(() =>
            {
                return new ConfigurationManager<WebHostSettings>(m_baseDirectory);
            }, LazyThreadSafetyMode.ExecutionAndPublication);

            m_filterLocker = new object();
            m_userLocker = new object();

            m_provider = new Lazy<ConfigurationManager<ProviderSettings>>(() =>
            {
                return new ConfigurationManager<ProviderSettings>(m_baseDirectory);
            }, LazyThreadSafetyMode.ExecutionAndPublication);

            m_guide = new Lazy<ConfigurationManager<GuideSettings>>(() =>
            {
                return new ConfigurationManager<GuideSettings>(m_baseDirectory);
            }, LazyThreadSafetyMode.ExecutionAndPublication);

            m_library = new Lazy<ConfigurationManager<LibrarySettings>>(() =>
            {
                return new ConfigurationManager<LibrarySettings>(m_baseDirectory);
            }, LazyThreadSafetyMode.ExecutionAndPublication);
            
            // Environment.CurrentDirectory is read only here, so changing the working directory
            // later does not move where any manager reads or writes.
            m_baseDirectory = Path.Combine(Environment.CurrentDirectory, "Config");
        }

        /// <summary>
        /// 常规配置选项，需要调用 <seealso cref="ConfigurationManager{T}.Save()"/>保存配置
        /// </summary>
        public static ConfigurationManager<CommentAppearanceSettings> CommentAppearance
        {
            get
            {
                if (m_commentAppearance == null)
                {
                    m_commentAppearance = new ConfigurationManager<CommentAppearanceSettings>(m_baseDirectory);
                    // Loading here reads the file before the manager is returned. No one can have
                    // subscribed to Loaded yet, so this first Loaded event reaches no handlers.
                    m_commentAppearance.Load();
                }
                return m_commentAppearance;
            }
        }


        public static ConfigurationManager<AppearanceSettings> Appearance
        {
            get
            {
                if (m_appearance == null)
                {
                    m_appearance = new ConfigurationManager<AppearanceSettings>(m_baseDirectory);
                    m_appearance.Load();
                }
                return m_appearance;
            }
        }

        public static ConfigurationManager<VideoSettings> Video
        {
            get
            {
                if (m_video == null)
                {
                    m_video = new ConfigurationManager<VideoSettings>(m_baseDirectory);
                    m_video.Load();
                }
                return m_video;
            }
        }

        public static ConfigurationManager<ShortcutKeySettings> ShortcutKey
        {
            get
            {
                if (m_shortcutKey == null)
                {
                    m_shortcutKey = new ConfigurationManager<ShortcutKeySettings>(m_baseDirectory);
                    m_shortcutKey.Load();
                }
                return m_shortcutKey;
            }
        }

        public static ConfigurationManager<ConnectionSettings> Connection
        {
            get
            {
                if (m_connection == null)
                {
                    m_connection = new ConfigurationManager<ConnectionSettings>(m_baseDirectory);
                    m_connection.Load();
                }
                return m_connection;
            }
        }

        public static ConfigurationManager<WebHostSettings> WebHost
        {
            get
            {
                // Lazy with ExecutionAndPublication runs the factory at most once, even under
                // concurrent access. The manager comes back unloaded, and its file is read on the
                // first Config read.
                return m_webHost.Value;
            }
        }

        public static ConfigurationManager<FilterSettings> Filter
        {
            get
            {
                // The lock makes the null check and the creation one step, so concurrent first
                // callers share one manager and this getter calls Load once.
                lock (m_filterLocker)
                {
                    if (m_filter == null)
                    {
                        m_filter = new ConfigurationManager<FilterSettings>(m_baseDirectory);
                        m_filter.Load();
                    }
                    return m_filter;
                }
            }
        }

        public static ConfigurationManager<UserSettings> User
        {
            get
            {
                lock (m_userLocker)
                {
                    if (m_user == null)
                    {
                        m_user = new ConfigurationManager<UserSettings>(m_baseDirectory);
                        m_user.Load();
                    }
                    return m_user;
                }
            }
        }

        /// <summary>
        /// 保存截图的配置
        /// </summary>
        public static ConfigurationManager<SaveScreenSettings> SaveScreen
        {
            get
            {
                if (m_saveScreen == null)
                {
                    m_saveScreen = new ConfigurationManager<SaveScreenSettings>(m_baseDirectory);
                    m_saveScreen.Load();
                }
                return m_saveScreen;
            }
        }

        public static ConfigurationManager<ProviderSettings> Provider
        {
            get
            {
                return m_provider.Value;
            }
        }

        public static ConfigurationManager<GuideSettings> Guide
        {
            get
            {
                return m_guide.Value;
            }
        }

        public static ConfigurationManager<LibrarySettings> Library
        {
            get
            {
                return m_library.Value;
            }
        }
    }
}
