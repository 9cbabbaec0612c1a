/*
 * Shows a tip with a message and an optional action button, both taken from a dm item's Related
 * text. The button runs the item's click callback, and closing shrinks the control to zero size.
 * Touch presses are forwarded to the click handlers.
 */
using Torlatro.DmEngine;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Zensatec.Player.Controls
{
    /// <summary>
    /// SystemTips.xaml 的交互逻辑
    /// </summary>
    public partial class SystemTips : UserControl
    {
        public SystemTips()
        {
            InitializeComponent();
        }

        Action delayAction;

        public void SetRelated(VisualDmItem dmItem)
        {
            // For text like "Open|Saved", "Open" labels the button and "Saved" is the message. An
            // empty first part hides the button instead.
            var rel = dmItem.Related.Split('|');
            if (string.IsNullOrEmpty(rel[0]))
                executeButton.Visibility = Visibility.Collapsed;
            else
                executeButton.Content = rel[0];
            message.Text = rel[1];
            message.ToolTip = rel[1];
            // The callback is stored and runs only when the button is pressed.
            delayAction = dmItem.OnClick;
        }

        private void closeButton_Click(object sender, RoutedEventArgs e)
        {
            Width = 0;
            Height = 0;
        }

        private void executeButton_Click(object sender, RoutedEventArgs e)
        {
            if (delayAction != null)
                delayAction();
        }

        private void Border_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Marks mouse presses on the border as handled so they do not bubble up to parent
            // elements.
            e.Handled = true;
        }

        private void closeButton_TouchDown(object sender, TouchEventArgs e)
        {
            closeButton_Click(sender, e);
        }

        private void executeButton_TouchDown(object sender, TouchEventArgs e)
        {
            executeButton_Click(sender, e);
        }
    }
}
