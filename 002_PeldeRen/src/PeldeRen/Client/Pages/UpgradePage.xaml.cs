/*
 * Declares three update-check states: checking, no newer version, newer version available.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using FirstFloor.ModernUI.Windows;

namespace PeldeRen.Client.Pages {
    public enum UpdateStatus {
        Checking,
        NoNewVersion,
        HasNewVersion
    }
}
