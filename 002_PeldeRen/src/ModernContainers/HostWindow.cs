/*
 * Shows a caller-built control inside a ModernWindow. The constructor loads the markup first, so
 * ContainerGrid exists, then invokes the factory once, adds the resulting control to the grid and
 * sets the title. The close button handler only closes the window.
 */
#pragma warning disable CS1591

namespace ModernContainers
{
    using FirstFloor.ModernUI.Windows;
    using FirstFloor.ModernUI.Windows.Controls;
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Runtime.CompilerServices;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Markup;

    internal partial class HostWindow : ModernWindow
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public HostWindow(Func<System.Windows.Controls.Control> createContent, string title = "") 
        {
            this.InitializeComponent();
            // A factory that throws here leaves the window unconstructed. A null result goes
            // straight to Children.Add.
            System.Windows.Controls.Control control = createContent.Invoke();
            ContainerGrid.Children.Add(control);
            this.Title = title;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CloseButton_Click(object sender, RoutedEventArgs e) 
        {
            this.Close();
        }
    }
}

#pragma warning restore CS1591
