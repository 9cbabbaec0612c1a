/*
 * Code-behind for a ModernWindow; its constructor only loads the window's XAML layout and adds no
 * behavior of its own.
 */
using FirstFloor.ModernUI.Windows.Controls;
using Torlatro.Injection;
using Torlatro.Injection.ModernUI;
using System.Windows;
using Zensatec.Player;
using Torlatro.EventService;
using System.Runtime.CompilerServices;

namespace PeldeRen.Client.AppWindow.Tv
{
    /// <summary>
    /// CommentEffectWindow.xaml 的交互逻辑
    /// </summary>
    public partial class CommentAppearanceQuickWindow : ModernWindow
    {
        public CommentAppearanceQuickWindow()
        {
            // Builds the controls declared in the matching XAML markup.
            InitializeComponent();
        }
    }
}
