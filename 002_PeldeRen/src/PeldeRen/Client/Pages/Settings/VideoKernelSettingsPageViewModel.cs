/*
 * A WPF settings view model that mirrors the video playback options held in
 * GlobalConfig.Video.Config. The constructor copies each stored value straight into a backing
 * field without going through the setters, so opening the page saves nothing. After that, each
 * bound setter stores the new value, raises PropertyChanged, writes the value back into the config
 * object and calls GlobalConfig.Video.Save, so every change is persisted at once. The four kernel
 * choices share one helper that rewrites all four flags together. A command writes the DirectShow
 * filter list to a text file and opens it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Zensatec.Configuration;
using Zensatec.Player;
using FirstFloor.ModernUI.Presentation;
using Zensatec.Provider;

namespace PeldeRen.Client.Pages.Settings {
    public class VideoKernelSettingsPageViewModel : NotifyPropertyChanged {
        #region Safe Mode

        /// <summary>
        /// Each backing field is loaded from the config in the constructor. Only the public setter
        /// writes a new value back to the config.
        /// </summary>
        private bool _enableSafeMode;

        /// <summary>
        /// The setter has no equality check. Assigning the current value again still raises
        /// PropertyChanged and saves the whole video config.
        /// </summary>
        public bool EnableSafeMode {
            get { return _enableSafeMode; }
            set {
                _enableSafeMode = value;
                OnPropertyChanged(nameof(EnableSafeMode));
                GlobalConfig.Video.Config.EnableSafeMode = _enableSafeMode;
                GlobalConfig.Video.Save();
            }
        }

        #endregion Safe Mode

        #region Anime4k

        private bool _enableAnime4k;

        public bool EnableAnime4K {
            get { return _enableAnime4k; }
            set {
                _enableAnime4k = value;
                OnPropertyChanged(nameof(EnableAnime4K));
                GlobalConfig.Video.Config.EnableAnime4K = _enableAnime4k;
                GlobalConfig.Video.Save();
            }
        }

        #endregion Anime4k

        #region BFRC

        private bool _enableBfrc;

        public bool EnableBFRC {
            get { return _enableBfrc; }
            set {
                _enableBfrc = value;
                OnPropertyChanged(nameof(EnableBFRC));
                GlobalConfig.Video.Config.EnableBFRC = _enableBfrc;
                GlobalConfig.Video.Save();
            }
        }

        #endregion BFRC

        #region EnableDmitriRender

        private bool _enableDmitriRender;

        public bool EnableDmitriRender {
            get { return _enableDmitriRender; }
            set {
                _enableDmitriRender = value;
                OnPropertyChanged(nameof(EnableDmitriRender));
                GlobalConfig.Video.Config.EnableDmitriRender = _enableDmitriRender;
                GlobalConfig.Video.Save();
            }
        }

        #endregion EnableDmitriRender

        #region EnableSVP

        private bool _enableSvp;

        public bool EnableSVP {
            get { return _enableSvp; }
            set {
                _enableSvp = value;
                OnPropertyChanged(nameof(EnableSVP));
                GlobalConfig.Video.Config.EnableSVP = _enableSvp;
                GlobalConfig.Video.Save();
            }
        }

        #endregion EnableSVP

        #region EnableSubtitleAutoDetection

        private bool _enableSubtitleAutoDetection;

        public bool EnableSubtitleAutoDetection {
            get { return _enableSubtitleAutoDetection; }
            set {
                _enableSubtitleAutoDetection = value;
                OnPropertyChanged(nameof(EnableSubtitleAutoDetection));
                GlobalConfig.Video.Config.EnableSubtitleAutoDetection = _enableSubtitleAutoDetection;
                GlobalConfig.Video.Save();
            }
        }

        #endregion EnableSubtitleAutoDetection

        #region AutodetectLevel

        /// <summary>
        /// Holds the choices offered for the auto-detect level, with keys 0 to 4 paired with
        /// localized labels. It is built in the constructor and is never stored in the config.
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<KeyValuePair<int, string>>
            _autoDetectLevel;

        /// <summary>
        /// Unlike the option setters, this setter only notifies and does not save, because the list
        /// is display data.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<KeyValuePair<int, string>> AutoDetectLevel {
            get { return _autoDetectLevel; }
            set {
                _autoDetectLevel = value;
                OnPropertyChanged("AutoDetectLevel");
            }
        }

        /// <summary>
        /// Holds the integer key of the chosen level, not the pair or its label.
        /// </summary>
        private int _autoDetectLevelSelection;

        /// <summary>
        /// The value is saved as given, with no check against the keys in AutoDetectLevel. For
        /// example, choosing the pair (3, label) stores 3 in SubtitleAutoDetectLevel.
        /// </summary>
        public int AutoDetectLevelSelection {
            get { return _autoDetectLevelSelection; }
            set {
                _autoDetectLevelSelection = value;
                OnPropertyChanged(nameof(AutoDetectLevelSelection));
                GlobalConfig.Video.Config.SubtitleAutoDetectLevel = _autoDetectLevelSelection;
                GlobalConfig.Video.Save();
            }
        }

        #endregion AutodetectLevel

        #region UseVlcKernel

        private bool _useVlcKernel;

        /// <summary>
        /// This setter does not write a single flag. It goes through SetKernelFlag, which rewrites
        /// all four kernel flags from the current fields.
        /// </summary>
        public bool UseVlcKernel {
            get { return _useVlcKernel; }
            set {
                _useVlcKernel = value;
                OnPropertyChanged(nameof(UseVlcKernel));
                SetKernelFlag(); 
            }
        }

        #endregion UseVlcKernel

        #region EnableVlcKernel2

        private bool _enableVlcKernel2;

        /// <summary>
        /// This flag is written on its own and is not one of the four flags handled by
        /// SetKernelFlag.
        /// </summary>
        public bool EnableVlcKernel2 {
            get { return _enableVlcKernel2; }
            set {
                _enableVlcKernel2 = value;
                OnPropertyChanged(nameof(EnableVlcKernel2));
                GlobalConfig.Video.Config.EnableVlcKernel2 = _enableVlcKernel2;
                GlobalConfig.Video.Save();
            }
        }

        /// <summary>
        /// Copies all four kernel fields into the config and then saves once. Fields that were not
        /// touched still hold the values loaded in the constructor, so they are written back
        /// unchanged. The helper clears nothing itself: setting UseEvrKernel to true while
        /// _useVlcKernel is true saves both as true.
        /// </summary>
        private void SetKernelFlag()
        {
            GlobalConfig.Video.Config.UseWmpKernel = _useWmpKernel;
            GlobalConfig.Video.Config.UseVmr9Kernel = _useVmr9Kernel;
            GlobalConfig.Video.Config.UseEvrKernel = _useEvrKernel;
            GlobalConfig.Video.Config.UseVlcKernel = _useVlcKernel;

            GlobalConfig.Video.Save();
        }

        #endregion EnableVlcKernel2

        #region UseWmpKernel

        private bool _useWmpKernel;

        /// <summary>
        /// This setter raises PropertyChanged before SetKernelFlag, so listeners see the new value
        /// before it is saved.
        /// </summary>
        public bool UseWmpKernel {
            get { return _useWmpKernel; }
            set {
                _useWmpKernel = value;
                OnPropertyChanged(nameof(UseWmpKernel));
                SetKernelFlag();
            }
        }

        #endregion UseWmpKernel

        #region UseVmr9Kernel

        private bool _useVmr9Kernel;

        public bool UseVmr9Kernel {
            get { return _useVmr9Kernel; }
            set {
                _useVmr9Kernel = value;
                OnPropertyChanged(nameof(UseVmr9Kernel));
                SetKernelFlag();
            }
        }

        #endregion UseVmr9Kernel

        #region UseEvrKernel

        private bool _useEvrKernel;

        public bool UseEvrKernel {
            get { return _useEvrKernel; }
            set {
                _useEvrKernel = value;
                OnPropertyChanged(nameof(UseEvrKernel));
                SetKernelFlag();
            }
        }

        #endregion UseEvrKernel


        #region PreferredSubtitleName

        /// <summary>
        /// This field is stored and saved as given, including null or an empty string.
        /// </summary>
        private string _preferredSubtitleName;

        public string PreferredSubtitleName {
            get { return _preferredSubtitleName; }
            set {
                _preferredSubtitleName = value;
                OnPropertyChanged(nameof(PreferredSubtitleName));
                GlobalConfig.Video.Config.PreferredSubtitleName = _preferredSubtitleName;
                GlobalConfig.Video.Save();
            }
        }

        #endregion PreferredSubtitleName

        #region EnableVlcGlobalConfig

        private bool _enableVlcGlobalConfig;

        public bool EnableVlcGlobalConfig {
            get { return _enableVlcGlobalConfig; }
            set {
                _enableVlcGlobalConfig = value;
                OnPropertyChanged(nameof(EnableVlcGlobalConfig));
                GlobalConfig.Video.Config.EnableVlcGlobalConfig = _enableVlcGlobalConfig;
                GlobalConfig.Video.Save();
            }
        }

        #endregion EnableVlcGlobalConfig

        #region ShowDirectShowFilters

        /// <summary>
        /// Assigned once in the constructor. The public setter lets other code replace the command.
        /// </summary>
        public System.Windows.Input.ICommand ShowDirectShowFiltersCommand { get; set; }
        #endregion
        /// <summary>
        /// This constructor must run where System.Windows.Application.Current exists, because the
        /// level labels come from FindResource. FindResource throws if one of the five resource
        /// keys is missing.
        /// </summary>
        public VideoKernelSettingsPageViewModel()
        {

            // Fields are set directly rather than through the properties, so that loading raises
            // no notifications and triggers no Save calls.
            _enableSafeMode = GlobalConfig.Video.Config.EnableSafeMode;
            // Builds the five level entries. Each int key is the value stored in
            // SubtitleAutoDetectLevel when that entry is chosen.
            _autoDetectLevel =
                new System.Collections.ObjectModel.ObservableCollection<KeyValuePair<int, string>>
                {
                    new KeyValuePair<int, String>(0, System.Windows.Application.Current.FindResource("string.settings.video.cfgnum.0").ToString()),
                    new KeyValuePair<int, String>(1, System.Windows.Application.Current.FindResource("string.settings.video.cfgnum.1").ToString()),
                    new KeyValuePair<int, String>(2, System.Windows.Application.Current.FindResource("string.settings.video.cfgnum.2").ToString()),
                    new KeyValuePair<int, String>(3, System.Windows.Application.Current.FindResource("string.settings.video.cfgnum.3").ToString()),
                    new KeyValuePair<int, String>(4, System.Windows.Application.Current.FindResource("string.settings.video.cfgnum.4").ToString()),
                };
            _enableAnime4k = GlobalConfig.Video.Config.EnableAnime4K;
            _enableSubtitleAutoDetection = GlobalConfig.Video.Config.EnableSubtitleAutoDetection;
            _autoDetectLevelSelection = GlobalConfig.Video.Config.SubtitleAutoDetectLevel;
            _useVlcKernel = GlobalConfig.Video.Config.UseVlcKernel;
            _enableDmitriRender = GlobalConfig.Video.Config.EnableDmitriRender;
            _useWmpKernel = GlobalConfig.Video.Config.UseWmpKernel;
            _useEvrKernel = GlobalConfig.Video.Config.UseEvrKernel;
            _useVmr9Kernel = GlobalConfig.Video.Config.UseVmr9Kernel;
            _enableSvp = GlobalConfig.Video.Config.EnableSVP;
            _preferredSubtitleName = GlobalConfig.Video.Config.PreferredSubtitleName;
            _enableVlcKernel2 = GlobalConfig.Video.Config.EnableVlcKernel2;
            _enableVlcGlobalConfig = GlobalConfig.Video.Config.EnableVlcGlobalConfig;
            _enableBfrc = GlobalConfig.Video.Config.EnableBFRC;

            // The command ignores its parameter and runs synchronously on the calling thread.
            ShowDirectShowFiltersCommand = new RelayCommand(a =>
            {
                // The filter names are sorted in place so the written file is ordered.
                var list = DirectShowHelper.EnumDirectShowFilters();
                list.Sort();
                // GetTempFileName creates an empty file and returns its path. Appending ".txt"
                // gives a new, different path that carries a text extension. The empty file stays
                // at the path without the suffix.
                var tempFile = Path.GetTempFileName() + ".txt";
                // Creates or overwrites the .txt file with one filter name per line.
                File.WriteAllLines(tempFile, list);
                // Starts the file by its path so that the handler registered for .txt opens it.
                // The command does not wait for that program to exit.
                System.Diagnostics.Process.Start(tempFile);
            }
                );
        }

    }
}
