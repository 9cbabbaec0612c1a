// Stand-in for FirstFloor.ModernUI.Windows.Controls.ModernDialog (modified ModernUI): a dialog window
// showing its content above a row of buttons; ShowMessage answers true, false or null.
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using FirstFloor.ModernUI.Presentation;

namespace FirstFloor.ModernUI.Windows.Controls
{
    public class ModernDialog : Window
    {
        public static readonly DependencyProperty ButtonsProperty = DependencyProperty.Register(nameof(Buttons), typeof(IEnumerable<Button>), typeof(ModernDialog));

        bool? result;

        static ModernDialog()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ModernDialog), new FrameworkPropertyMetadata(typeof(ModernDialog)));
        }

        public ModernDialog()
        {
            OkButton = CreateButton("确定", true);
            Buttons = new[] { CreateButton("关闭", null) };
        }

        public IEnumerable<Button> Buttons
        {
            get => (IEnumerable<Button>)GetValue(ButtonsProperty);
            set => SetValue(ButtonsProperty, value);
        }

        public Button OkButton { get; }

        // The command runs after the button's Click handlers, then closes the dialog with its answer.
        Button CreateButton(string content, bool? answer)
        {
            return new Button
            {
                Content = content,
                Command = new RelayCommand(_ =>
                {
                    result = answer;
                    if (answer.HasValue && ComponentDispatcher.IsThreadModal)
                        DialogResult = answer;
                    else
                        Close();
                })
            };
        }

        public static bool? ShowMessage(string text, string title, MessageBoxButton button)
        {
            var dialog = new ModernDialog
            {
                Title = title,
                Content = new TextBlock { Text = text, TextWrapping = TextWrapping.Wrap, MaxWidth = 480 },
            };
            switch (button)
            {
                case MessageBoxButton.OK:
                    dialog.Buttons = new[] { dialog.OkButton };
                    break;
                case MessageBoxButton.OKCancel:
                    dialog.Buttons = new[] { dialog.OkButton, dialog.CreateButton("取消", false) };
                    break;
                case MessageBoxButton.YesNo:
                    dialog.Buttons = new[] { dialog.CreateButton("是", true), dialog.CreateButton("否", false) };
                    break;
                case MessageBoxButton.YesNoCancel:
                    dialog.Buttons = new[] { dialog.CreateButton("是", true), dialog.CreateButton("否", false), dialog.CreateButton("取消", null) };
                    break;
            }
            dialog.ShowDialogEx();
            return dialog.result;
        }
    }
}
