/*
 * Holds one font entry: its name, a display label, an ordering number and the WPF FontFamily
 * object.
 */
namespace PeldeRen.Client.Pages.Settings
{
    public class DisplayFont
    {
        #region Properties

        public string FontName { get; set; }

        public string DisplayName { get; set; } 

        public int Order { get; set; } 

        public System.Windows.Media.FontFamily Font { get; set; } 

        #endregion
    }
}
