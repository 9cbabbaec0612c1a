// Stand-in for FirstFloor.ModernUI.Windows.Navigation's event arguments and NavigationType.
using System;
using System.ComponentModel;

namespace FirstFloor.ModernUI.Windows.Navigation
{
    /// <summary>
    /// This stub lacks the real enum's Refresh value.
    /// </summary>
    public enum NavigationType
    {
        New,
        Back
    }

    public class NavigationEventArgs : EventArgs
    {
        public NavigationType NavigationType { get; set; }
    }

    public class FragmentNavigationEventArgs : EventArgs
    {
        public string Fragment { get; set; }
    }

    public class NavigatingCancelEventArgs : CancelEventArgs
    {
    }
}
