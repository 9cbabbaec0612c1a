/*
 * Backs an appearance settings page. Each bound property writes the user's choice into
 * GlobalConfig.Appearance.Config and saves it at once. Some also push the value into
 * AppearanceManager.Current or enqueue an EventHub event so other code can react. The constructor
 * seeds the values from stored config, builds the preview-bar, font and command lists, and
 * subscribes to AppearanceManager so the accent selection follows changes made elsewhere. A custom
 * background is copied under Background\CustomBG in the current directory and only its file name
 * is stored; the blur toggle later rebuilds the full path from that name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Media;
using Zensatec.Configuration;
using FirstFloor.ModernUI.Presentation;
using System.Collections.ObjectModel;
using FirstFloor.ModernUI.Windows.Controls;
using System.IO;
using System.Windows.Input;
using Torlatro.EventService;
using Torlatro.Injection.ModernUI;
using Microsoft.Win32;

namespace PeldeRen.Client.Pages.Settings
{
    public class AppearanceViewModel : InjectedNotifyPropertyChanged
    {
        public AppearanceViewModel()
        {
            // Backing fields are assigned directly here so loading writes nothing.
            // SelectedFontSize, SelectedPreviewBarHeight and StartAsMinimized go through their
            // setters instead, so each of them saves the value it just read.
            themeMode = GlobalConfig.Appearance.Config.ThemeMode;
            // Any size other than FontSize.Small maps to the second of the two FontSizes labels.
            SelectedFontSize = AppearanceManager.Current.FontSize == FontSize.Small ? "小" : "大";
            isRememberWindowSize = GlobalConfig.Appearance.Config.IsRememberWindowSize;
            isClearPlayListWhenOpenNew = GlobalConfig.Appearance.Config.ClearPlayListWhenOpenNew;
            isBackgroundBlur = GlobalConfig.Appearance.Config.BackgroundImageBlur;
            saveRecentPlay = GlobalConfig.Appearance.Config.SaveRecentPlay;
            ChangeBackgroundCommand = new RelayCommand(ChangeBackground);
            RestoreBackgroundCommand = new RelayCommand(RestoreBackground);
            // This goes through the SelectedAccentColor setter. When the current accent differs
            // from the field's default Color, it writes R, G and B to config and saves.
            UpdateAccentColor();
            // Each key is the value stored as PreviewBarHeight and each value is the label shown
            // for it.
            PreviewBarHeights = new ObservableCollection<KeyValuePair<double, string>>
            {
                new KeyValuePair<double, string>(0, "不显示"),
                new KeyValuePair<double, string>(0.8, "迷你"),
                new KeyValuePair<double, string>(1.5, "小"),
                new KeyValuePair<double, string>(2.2, "标准"),
            };
            SelectedPreviewBarHeight = GlobalConfig.Appearance.Config.PreviewBarHeight;
            // Keeps the accent selection in step when AppearanceManager's accent changes from
            // outside this view model.
            AppearanceManager.Current.PropertyChanged += OnAppearancePropertyChanged;
            previousExitMode = GlobalConfig.Appearance.Config.ExitMode;
            // The checkbox is on only when the stored exit mode is Ask. previousExitMode starts as
            // the stored mode so that clearing the checkbox has a mode to write back.
            showClosingConfirm = GlobalConfig.Appearance.Config.ExitMode == ApplicationExitMode.Ask;
            StartAsMinimized = GlobalConfig.Appearance.Config.StartAsMinized;
            LoadFonts();
            // Assigned to the field directly, so nothing is saved. It stays null when no font's
            // FontName, the value the setter stores, equals the stored FontFamily.
            selectedFont = FontList.FirstOrDefault(f => f.FontName == GlobalConfig.Appearance.Config.FontFamily);
        }

        /// <summary>
        /// Palette exposed through AccentColors. FromRgb gives every entry full alpha.
        /// </summary>
        readonly Color[] accentColors = new Color[]
        {
            Color.FromRgb(164,196,0),
            Color.FromRgb(96,169,23),
            Color.FromRgb(0,138,0),
            Color.FromRgb(0,171,169),
            Color.FromRgb(27,161,226),
            Color.FromRgb(0,80,239),
            Color.FromRgb(106,0,255),
            Color.FromRgb(170,0,255),
            Color.FromRgb(244,114,208),
            Color.FromRgb(216,0,115),
            Color.FromRgb(162,0,37),
            Color.FromRgb(229,20,0),
            Color.FromRgb(250,104,0),
            Color.FromRgb(240,163,10),
            Color.FromRgb(227,200,0),
            Color.FromRgb(130,90,44),
            Color.FromRgb(109,135,0x64),
            Color.FromRgb(0x64,0x76,0x87),
            Color.FromRgb(0x76,0x60,0x8a),
            Color.FromRgb(0x87,0x79,0x4e),
            Color.FromRgb(0xc0,0xc0,0xc0),
            Color.FromRgb(0,0,0),
        };

        /// <summary>
        /// Returns a new array on each read. These labels must match the strings compared in the
        /// constructor and in SelectedFontSize.
        /// </summary>
        public string[] FontSizes { get { return new[] { "小", "大" }; } }
        public Color[] AccentColors { get { return accentColors; } }

        private ObservableCollection<KeyValuePair<double, string>> previewBarHeights;
        public ObservableCollection<KeyValuePair<double, string>> PreviewBarHeights
        {
            get { return previewBarHeights; }
            set
            {
                previewBarHeights = value;
                OnPropertyChanged(nameof(PreviewBarHeights));
            }
        }

        private bool isRememberWindowSize;
        public bool IsRememberWindowSize
        {
            get { return isRememberWindowSize; }
            set
            {
                isRememberWindowSize = value;
                OnPropertyChanged(nameof(IsRememberWindowSize));
                GlobalConfig.Appearance.Config.IsRememberWindowSize = isRememberWindowSize;
                GlobalConfig.Appearance.Save();
            }
        }

        private bool isClearPlayListWhenOpenNew;
        public bool IsClearPlayListWhenOpenNew
        {
            get { return isClearPlayListWhenOpenNew; }
            set
            {
                isClearPlayListWhenOpenNew = value;
                OnPropertyChanged(nameof(IsClearPlayListWhenOpenNew));
                GlobalConfig.Appearance.Config.ClearPlayListWhenOpenNew = isClearPlayListWhenOpenNew;
                GlobalConfig.Appearance.Save();
            }
        }

        private bool saveRecentPlay;
        public bool SaveRecentPlay
        {
            get { return saveRecentPlay; }
            set
            {
                saveRecentPlay = value;
                OnPropertyChanged(nameof(SaveRecentPlay));
                GlobalConfig.Appearance.Config.SaveRecentPlay = saveRecentPlay;
                GlobalConfig.Appearance.Save();
            }
        }


        private ApplicationExitMode previousExitMode;
        private bool showClosingConfirm;
        public bool ShowClosingConfirm
        {
            get { return showClosingConfirm; }
            set
            {
                // Returning early on an unchanged value keeps previousExitMode from being
                // overwritten and skips the save.
                if (showClosingConfirm == value) return;
                if (value)
                {
                    // Remembers the mode in force before switching to Ask. For example, stored
                    // mode X, then checked gives Ask, then unchecked writes X back.
                    previousExitMode = GlobalConfig.Appearance.Config.ExitMode;
                    GlobalConfig.Appearance.Config.ExitMode = ApplicationExitMode.Ask;
                }
                else
                    GlobalConfig.Appearance.Config.ExitMode = previousExitMode;
                GlobalConfig.Appearance.Save();
                showClosingConfirm = value;
                OnPropertyChanged(nameof(ShowClosingConfirm));
            }
        }

        int themeMode;
        public int ThemeMode
        {
            get { return themeMode; }
            set
            {
                // Raises no OnPropertyChanged. The change is announced by enqueuing
                // APP_THEME_CHANGED with a null payload after the save.
                themeMode = value;
                GlobalConfig.Appearance.Config.ThemeMode = themeMode;
                GlobalConfig.Appearance.Save();
                EventHub.Enqueue<object>("APP_THEME_CHANGED", null);
            }
        }

        bool startAsMinimized;
        public bool StartAsMinimized
        {
            get { return startAsMinimized; }
            set
            {
                startAsMinimized = value;
                OnPropertyChanged(nameof(StartAsMinimized));
                GlobalConfig.Appearance.Config.StartAsMinized = startAsMinimized;
                GlobalConfig.Appearance.Save();
            }
        }

        string selectedFontSize;
        public string SelectedFontSize
        {
            get { return selectedFontSize; }
            set
            {
                // An equal value returns before any font-size change or save.
                if (selectedFontSize == value)
                    return;
                selectedFontSize = value;
                OnPropertyChanged(nameof(SelectedFontSize));
                // Only the exact second label selects Large; any other string falls back to Small.
                // Config stores the enum as an int read back from AppearanceManager.
                AppearanceManager.Current.FontSize = value == "大" ? FontSize.Large : FontSize.Small;
                GlobalConfig.Appearance.Config.FontSize = (int)AppearanceManager.Current.FontSize;
                GlobalConfig.Appearance.Save();
            }
        }

        double selectedPreviewBarHeight;
        public double SelectedPreviewBarHeight
        {
            get { return selectedPreviewBarHeight; }
            set
            {
                // There is no equality guard, so every assignment, the constructor's included,
                // saves config.
                selectedPreviewBarHeight = value;
                OnPropertyChanged(nameof(SelectedPreviewBarHeight));
                GlobalConfig.Appearance.Config.PreviewBarHeight = selectedPreviewBarHeight;
                GlobalConfig.Appearance.Save();
            }
        }

        Color selectedAccentColor;
        public Color SelectedAccentColor
        {
            get { return selectedAccentColor; }
            set
            {
                if (selectedAccentColor == value)
                    return;
                selectedAccentColor = value;
                OnPropertyChanged(nameof(SelectedAccentColor));
                // Config is filled from AppearanceManager after the assignment rather than from
                // value. Only the R, G and B channels are stored, not alpha.
                AppearanceManager.Current.AccentColor = value;
                GlobalConfig.Appearance.Config.ColorR = AppearanceManager.Current.AccentColor.R;
                GlobalConfig.Appearance.Config.ColorG = AppearanceManager.Current.AccentColor.G;
                GlobalConfig.Appearance.Config.ColorB = AppearanceManager.Current.AccentColor.B;
                GlobalConfig.Appearance.Save();
            }
        }

        /// <summary>
        /// Builds FontList from the installed families. A family with a zh-cn name shows that name
        /// with Order 0; otherwise it shows its ToString text with Order 1. A family whose Source
        /// was already added is skipped, and one that throws while being read is left out.
        /// </summary>
        private void LoadFonts()
        {
            var fonts = new List<DisplayFont>();
            foreach (var f in Fonts.SystemFontFamilies)
            {
                try
                {
                    string localizedName;
                    DisplayFont newFont = new DisplayFont();
                    if (!f.FamilyNames.TryGetValue(System.Windows.Markup.XmlLanguage.GetLanguage("zh-cn"), out localizedName))
                    {
                        newFont.DisplayName = f.ToString();
                        newFont.Order = 1;
                    }
                    else
                    {
                        newFont.DisplayName = localizedName;
                        newFont.Order = 0;
                    }
                    newFont.Font = f;
                    newFont.FontName = f.Source;
                    // True when an earlier entry has the same FontName, so the first family with a
                    // given Source is the one kept.
                    if (!fonts.All(df => df.FontName != newFont.FontName))
                        continue;
                    fonts.Add(newFont);
                }
                catch
                {
                }
            }

            // Order 0 fonts sort before Order 1 fonts, then by FontName ignoring case. For
            // example, a localized font "Zeta" sorts ahead of an unlocalized "Alpha".
            fonts.Sort((a, b) =>
            {
                return a.Order == b.Order ?
               string.Compare(a.FontName, b.FontName, StringComparison.CurrentCultureIgnoreCase) :
                   a.Order - b.Order;
            });
            FontList = new ObservableCollection<DisplayFont>(fonts);
        }

        void RestoreBackground(object a)
        {
            var result = ModernDialog.ShowMessage(@"该功能将在下次启动时生效，确定要恢复默认背景吗？", "恢复提示", System.Windows.MessageBoxButton.OKCancel);
            // ShowMessage returns bool?; a null result is taken as confirmation, just like true.
            if (result ?? true)
            {
                // An empty file name is the same value IsBackgroundBlur checks to decide that no
                // custom background is set.
                GlobalConfig.Appearance.Config.BackgroundImageFile = string.Empty;
                GlobalConfig.Appearance.Save();
                // Sends a null path, unlike ChangeBackground, which sends the full path of the
                // copied file.
                EventHub.Enqueue<string>("APP_HOME_BACKGROUND_CHANGED", null);
            }

        }

        void ChangeBackground(object a)
        {
            var imageDlg = new OpenFileDialog();
            imageDlg.CheckFileExists = true;
            imageDlg.Filter = "图像文件|*.bmp;*.jpeg;*.jpg;*.png;*.gif|所有文件(*.*)|*.*";
            imageDlg.Title = "选择背景图片";
            var result = imageDlg.ShowDialog();
            // Continues only when the dialog returned true, meaning a file was chosen.
            if (result.Value)
            {
                // The target name is a random number from 100 to 998 with no extension, seeded
                // from TickCount. An existing file with that name is overwritten, because
                // File.Copy below passes true.
                var newImagePath = Path.Combine(Environment.CurrentDirectory, "Background", "CustomBG", new Random(Environment.TickCount).Next(100, 999).ToString());
                Directory.CreateDirectory(Path.GetDirectoryName(newImagePath));
                File.Copy(imageDlg.FileName, newImagePath, true);
                // Only the file name is stored. Its directory is rebuilt from
                // Environment.CurrentDirectory when it is read, as IsBackgroundBlur does.
                GlobalConfig.Appearance.Config.BackgroundImageFile = Path.GetFileName(newImagePath);
                GlobalConfig.Appearance.Save();
                EventHub.Enqueue("APP_HOME_BACKGROUND_CHANGED", newImagePath);
            }
        }

        private void OnAppearancePropertyChanged(object a, PropertyChangedEventArgs b)
        {
            // Reacts to the AccentColor property name or the literal "PROPERTY_NAME" and ignores
            // every other appearance change, such as font size.
            if (b.PropertyName == "PROPERTY_NAME" || b.PropertyName == nameof(AppearanceManager.AccentColor))
                UpdateAccentColor();
        }

        private void UpdateAccentColor()
        {
            SelectedAccentColor = AppearanceManager.Current.AccentColor;
        }

        /// <summary>
        /// LoadFonts fills this in the constructor before selectedFont is looked up in it.
        /// </summary>
        public ObservableCollection<DisplayFont> FontList { get; set; }

        DisplayFont selectedFont;
        public DisplayFont SelectedFont
        {
            get { return selectedFont; }
            set
            {
                selectedFont = value;
                OnPropertyChanged(nameof(SelectedFont));
                // Stores FontName, the family's Source, which is the key the constructor matches.
                // The family itself is handed to AppearanceManager only after the save.
                GlobalConfig.Appearance.Config.FontFamily = selectedFont.FontName;
                GlobalConfig.Appearance.Save();
                AppearanceManager.Current.DefaultFontFamily = selectedFont.Font;
            }
        }

        ICommand changeBackgroundCommand;
        public ICommand ChangeBackgroundCommand
        {
            get { return changeBackgroundCommand; }
            set
            {
                changeBackgroundCommand = value;
            }
        }

        ICommand restoreBackgroundCommand;
        public ICommand RestoreBackgroundCommand
        {
            get { return restoreBackgroundCommand; }
            set { restoreBackgroundCommand = value; }
        }

        bool isBackgroundBlur;
        public bool IsBackgroundBlur
        {
            get { return isBackgroundBlur; }
            set
            {
                isBackgroundBlur = value;
                OnPropertyChanged(nameof(IsBackgroundBlur));
                GlobalConfig.Appearance.Config.BackgroundImageBlur = isBackgroundBlur;
                GlobalConfig.Appearance.Save();
                // Re-sends the background event so listeners get the current image path again
                // after the blur setting changes. Skipped when no custom background file is
                // stored.
                if (!string.IsNullOrWhiteSpace(GlobalConfig.Appearance.Config.BackgroundImageFile))
                {
                    // Rebuilds the same path that ChangeBackground copied the image to.
                    var imagepath = Path.Combine(Environment.CurrentDirectory, "Background", "CustomBG", GlobalConfig.Appearance.Config.BackgroundImageFile);
                    EventHub.Enqueue("APP_HOME_BACKGROUND_CHANGED", imagepath);
                }
            }
        }
    }
}
