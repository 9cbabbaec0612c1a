/*
 * Exposes the comment appearance settings to a settings page, backed by the shared
 * GlobalConfig.CommentAppearance.Config object. The constructor loads the stored config and copies
 * each value straight into backing fields, so opening the page neither raises notifications nor
 * saves, except when the stored font is missing and the fallback goes through the SelectedFontName
 * setter. After that, every property setter stores the value, raises PropertyChanged, writes the
 * value into the config and saves at once, so each change is persisted without a separate apply
 * step. The two commands pick or clear an XML file of additional comments through the same
 * property-and-save path.
 */
using System;
using FirstFloor.ModernUI.Presentation;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Zensatec.ClientModel;
using Zensatec.Configuration;
using Torlatro.Injection;
using Microsoft.Win32;
using System.Windows.Input;
using System.Windows.Markup;

namespace PeldeRen.Client.Pages.Settings
{
    public class CommentAppearanceViewModel : NotifyPropertyChanged
    {

        public CommentAppearanceViewModel()
        {
            // The font list does not depend on the config, so it is built before loading; FontList
            // raises no change notice, so it has to be filled here, before any binding reads it.
            UpdateFontList();
            // Load must run before the reads below, or they would copy whatever the config object
            // held before.
            GlobalConfig.CommentAppearance.Load();

            opacity = GlobalConfig.CommentAppearance.Config.Opacity;
            fontSize = GlobalConfig.CommentAppearance.Config.FontSize;
            lineMaxCount = GlobalConfig.CommentAppearance.Config.LineMaxCount;
            effect = GlobalConfig.CommentAppearance.Config.Effect;
            maxCommentCountInScreen = GlobalConfig.CommentAppearance.Config.MaxCommentCountInScreen;
            maxScreenCount = GlobalConfig.CommentAppearance.Config.MaxScreenCount;
            duration = GlobalConfig.CommentAppearance.Config.Duration;
            // PreviewFontFamily's field is set from the stored name even if that family is not
            // installed; the check below then decides whether the stored name is kept.
            fontFamily = new System.Windows.Media.FontFamily( GlobalConfig.CommentAppearance.Config.FontFamily );
            if ( !System.Windows.Media.Fonts.SystemFontFamilies.Contains( fontFamily ) )
            {
                // The first installed family's Source name is stored, and FirstOrDefault returns
                // null when no fonts are installed.
                SelectedFontName = System.Windows.Media.Fonts.SystemFontFamilies.FirstOrDefault().Source;
            }
            else
            {
                // Only the field is assigned here, so a valid stored font is neither saved again
                // nor pushed to the preview a second time.
                fontName = GlobalConfig.CommentAppearance.Config.FontFamily;
            }

            isBoldFont = GlobalConfig.CommentAppearance.Config.IsBoldFont;
            chsConvertMode = GlobalConfig.CommentAppearance.Config.ChsConvertMode;
            // The setter writes 17 when enabled and 5 when disabled, so any stored percent above 5
            // reads as enabled. For example, a stored 10 shows as on, and turning it off and on
            // again stores 17.
            enablePreserveArea = GlobalConfig.CommentAppearance.Config.PreserveAreaPercent > 5;
            // ArrangeMode is exposed as its numeric value, for example for a selected index, and
            // the setter casts it back. This makes the order of choices follow the enum's numeric
            // values.
            selectedArrangeMode = ( int ) GlobalConfig.CommentAppearance.Config.ArrangeMode;
            frameRate = GlobalConfig.CommentAppearance.Config.FrameRate;
            additionalCommentFile = GlobalConfig.CommentAppearance.Config.AdditionCommentFile;
            additionalCommentFrequency = GlobalConfig.CommentAppearance.Config.AdditionCommentFrequency;
            // Both commands wrap methods that take the command parameter and ignore it.
            ImportAdditonalCommentFileCommand = new RelayCommand( ImportAdditionalCommentFile );
            ResetAdditonalCommentFileCommand = new RelayCommand( ResetAdditionalCommentFile );
        }

        /// <summary>
        /// Opens a file picker limited to .xml files and changes the setting only when the dialog
        /// returns true, so cancelling or closing it leaves the current file in place.
        /// </summary>
        private void ImportAdditionalCommentFile( object sender )
        {
            OpenFileDialog dlg = new OpenFileDialog();

            dlg.Filter = "xml文件 (*.xml)|*.xml";
            bool? result = dlg.ShowDialog();

            if ( result == true )
            {
                // The property setter raises PropertyChanged so the shown path updates, and it
                // also stores and saves the path.
                AdditionalCommentFile = dlg.FileName;
                GlobalConfig.CommentAppearance.Config.AdditionCommentFile = dlg.FileName;
                GlobalConfig.CommentAppearance.Save();
            }
        }

        /// <summary>
        /// Clears the additional comment file by storing null, both in the bound property and in
        /// the saved config.
        /// </summary>
        private void ResetAdditionalCommentFile(object sender)
        {
            AdditionalCommentFile = null;
            GlobalConfig.CommentAppearance.Config.AdditionCommentFile = null;
            GlobalConfig.CommentAppearance.Save();
        }
        /// <summary>
        /// Builds the list of fonts to offer from the installed system families, naming each by its
        /// zh-cn family name when one exists and by its default string otherwise.
        /// </summary>
        private void UpdateFontList()
        {
            List<DisplayFont> displayFonts = new List<DisplayFont>();
            foreach (var font in System.Windows.Media.Fonts.SystemFontFamilies)
            {
                try
                {
                    DisplayFont newFont = new DisplayFont();

                    // Fonts with a zh-cn name get Order 0 and the rest get Order 1, so after
                    // sorting every font with a zh-cn name comes before every font without one.
                    if (font.FamilyNames.TryGetValue(XmlLanguage.GetLanguage("zh-cn"), out var newName))
                    {
                        newFont.DisplayName = newName;
                        newFont.Order = 0;
                    }
                    else
                    {
                        newFont.DisplayName = font.ToString();
                        newFont.Order = 1;
                    }

                    // Source is the value that is saved and passed back to FontFamily, while
                    // DisplayName is only what the list shows.
                    newFont.FontName = font.Source;

                    // Fonts are de-duplicated by Source, and the first family met keeps its
                    // display name. The check scans the whole list for each font.
                    if (displayFonts.All(df => df.FontName != newFont.FontName))
                    {
                        displayFonts.Add(newFont);
                    }
                }
                catch
                {
                    //ignored
                }
            }

            // Sorts by Order and breaks ties with a current-culture, case-insensitive compare of
            // FontName, not DisplayName. For example, Order 0 against Order 1 gives 0 - 1 = -1, so
            // the zh-cn font sorts first whatever its name.
            displayFonts.Sort((a,b)=>a.Order==b.Order?String.Compare(a.FontName,b.FontName,StringComparison.CurrentCultureIgnoreCase):a.Order-b.Order);

            FontList = new ObservableCollection<DisplayFont>(displayFonts);
        }

        private string fontName;
        /// <summary>
        /// Setting a font saves it and then replaces PreviewFontFamily, so the preview follows the
        /// selection.
        /// </summary>
        public string SelectedFontName
        {
            get { return fontName; }
            set
            {
                fontName = value;
                OnPropertyChanged( nameof( SelectedFontName ) );

                GlobalConfig.CommentAppearance.Config.FontFamily = fontName;

                GlobalConfig.CommentAppearance.Save();

                PreviewFontFamily = new System.Windows.Media.FontFamily( fontName );
            }
        }

        private System.Windows.Media.FontFamily fontFamily;

        /// <summary>
        /// Only raises PropertyChanged. It changes no stored setting, so the preview can differ
        /// from the config if this is assigned directly.
        /// </summary>
        public System.Windows.Media.FontFamily PreviewFontFamily
        {
            get { return fontFamily; }
            set { fontFamily = value;
                OnPropertyChanged( nameof( PreviewFontFamily ) );
            }
        }


        private CommentEffect effect;
        /// <summary>
        /// Like the other setters here, this has no equality check, so assigning the same value
        /// still notifies and rewrites the saved config.
        /// </summary>
        public CommentEffect Effect
        {
            get { return effect; }
            set
            {
                effect = value;
                OnPropertyChanged( "Effect" );

                GlobalConfig.CommentAppearance.Config.Effect = effect;
                GlobalConfig.CommentAppearance.Save();
            }
        }

        private int opacity;
        public int Opacity
        {
            get { return opacity; }
            // Each change is saved at once, so a control that updates continuously, such as a
            // slider, triggers one save per value it passes through.
            set { opacity = value;
                OnPropertyChanged( "Opacity" );
                GlobalConfig.CommentAppearance.Config.Opacity = opacity;
                GlobalConfig.CommentAppearance.Save();
            }
        }
        private int fontSize;
        public int FontSize
        {
            get { return fontSize; }
            set
            {
                fontSize = value;
                OnPropertyChanged( "FontSize" );
                // FontSize is stored as given, and no range is enforced in this class.
                GlobalConfig.CommentAppearance.Config.FontSize = fontSize;
                GlobalConfig.CommentAppearance.Save();
            }
        }
        private int lineMaxCount;
        public int LineMaxCount
        {
            get { return lineMaxCount; }
            set
            {
                lineMaxCount = value;
                OnPropertyChanged( "LineMaxCount" );
                GlobalConfig.CommentAppearance.Config.LineMaxCount = lineMaxCount;
                GlobalConfig.CommentAppearance.Save();
            }
        }
        private int maxCommentCountInScreen;
        public int MaxCommentCountInScreen
        {
            get
            {
                return maxCommentCountInScreen;
            }
            set
            {
                maxCommentCountInScreen = value;
                OnPropertyChanged("MaxCommentCountInScreen");
                // The value is copied to the config before Save, because Save persists the shared
                // config object rather than this view model.
                GlobalConfig.CommentAppearance.Config.MaxCommentCountInScreen = maxCommentCountInScreen;
                GlobalConfig.CommentAppearance.Save();
            }
        }

        private int maxScreenCount;
        public int MaxScreenCount
        {
            get { return maxScreenCount; }
            set
            {
                maxScreenCount = value;
                OnPropertyChanged( "MaxScreenCount" );
                GlobalConfig.CommentAppearance.Config.MaxScreenCount = maxScreenCount;
                GlobalConfig.CommentAppearance.Save();
            }
        }

        private double duration;
        public double Duration
        {
            get { return duration; }
            set
            {
                duration = value;
                OnPropertyChanged("Duration");

                // Duration is the only double setting here, and it passes through unchanged.
                GlobalConfig.CommentAppearance.Config.Duration = duration;
                GlobalConfig.CommentAppearance.Save();
            }
        }

        private ObservableCollection<DisplayFont> fontList;

        /// <summary>
        /// The setter raises no PropertyChanged, so replacing the list after binding would not
        /// refresh the view. It is only assigned in UpdateFontList.
        /// </summary>
        public ObservableCollection<DisplayFont> FontList
        {
            get { return fontList; }
            set { fontList = value; }
        }


        private bool isBoldFont;
        public bool IsBoldFont
        {
            get { return isBoldFont; }
            set
            {
                isBoldFont = value;
                OnPropertyChanged( "IsBoldFont" );

                // Writes value rather than the field, which holds the same thing at this point.
                GlobalConfig.CommentAppearance.Config.IsBoldFont = value;
                GlobalConfig.CommentAppearance.Save();
            }
        }


        private bool enablePreserveArea;
        public bool EnablePreserveArea
        {
            get
            {
                return enablePreserveArea;
            }
            set
            {
                enablePreserveArea = value;
                OnPropertyChanged( "EnablePreserveArea" );

                // The percent is reduced to two fixed values, 17 when enabled and 5 when disabled.
                // This is why the constructor tests for more than 5.
                GlobalConfig.CommentAppearance.Config.PreserveAreaPercent = enablePreserveArea ? 17 : 5;
                GlobalConfig.CommentAppearance.Save();
            }
        }

        private int chsConvertMode;
        public int ChsConvertMode
        {
            get { return chsConvertMode; }
            set
            {
                chsConvertMode = value;
                OnPropertyChanged( "ChsConvertMode" );
                GlobalConfig.CommentAppearance.Config.ChsConvertMode = chsConvertMode;
                GlobalConfig.CommentAppearance.Save();
                // After saving, the filter manager from the default injection context is flagged,
                // so a change of conversion mode is signalled to it and not only stored.
                InjectionContext.Default.GetObject< IFilterManager>().SetUpdateFlag();
            }
        }

        private int selectedArrangeMode;

        public int SelectedArrangeMode
        {
            get
            {
                return selectedArrangeMode;
            }
            set
            {
                selectedArrangeMode = value;
                OnPropertyChanged( "SelectedArrangeMode" );
                // The int is cast straight to ArrangeMode, so each index maps to the enum member
                // with that numeric value.
                GlobalConfig.CommentAppearance.Config.ArrangeMode = ( ArrangeMode ) selectedArrangeMode;
                GlobalConfig.CommentAppearance.Save();
            }
        }
        private int frameRate;

        public int FrameRate
        {
            get { return frameRate; }
            set { frameRate = value;
                OnPropertyChanged( "FrameRate" );
                GlobalConfig.CommentAppearance.Config.FrameRate = frameRate;
                GlobalConfig.CommentAppearance.Save();
            }
        }



        private string additionalCommentFile;

        public string AdditionalCommentFile
        {
            get { return additionalCommentFile; }
            set
            {
                additionalCommentFile = value;
                OnPropertyChanged( "AdditionalCommentFile" );

                // Null is stored as is; ResetAdditionalCommentFile relies on this to clear the
                // file.
                GlobalConfig.CommentAppearance.Config.AdditionCommentFile = additionalCommentFile;
                GlobalConfig.CommentAppearance.Save();
            }
        }

        private int additionalCommentFrequency;

        public int AdditionalCommentFrequency
        {
            get { return additionalCommentFrequency; }
            set
            {
                additionalCommentFrequency = value;
                OnPropertyChanged( "AdditionalCommentFrequency" );
                // The frequency is saved as given, with no range check in this class.
                GlobalConfig.CommentAppearance.Config.AdditionCommentFrequency = additionalCommentFrequency;
                GlobalConfig.CommentAppearance.Save();
            }
        }
        /// <summary>
        /// Both command properties are assigned once in the constructor, and their setters raise no
        /// change notice.
        /// </summary>
        private ICommand importAdditonalCommentFileCommand;

        public ICommand ImportAdditonalCommentFileCommand
        {
            get
            {
                return importAdditonalCommentFileCommand;
            }
            set
            {
                importAdditonalCommentFileCommand = value;
            }
        }

        private ICommand resetAdditonalCommentFileCommand;

        public ICommand ResetAdditonalCommentFileCommand
        {
            get
            {
                return resetAdditonalCommentFileCommand;
            }
            set
            {
                resetAdditonalCommentFileCommand = value;
            }
        }
    }

}
