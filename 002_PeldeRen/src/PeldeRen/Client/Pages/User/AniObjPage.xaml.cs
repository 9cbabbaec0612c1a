/*
 * Declares an internal enum holding three air-status values.
 */
using System.Windows;
using System.Windows.Controls;
using FirstFloor.ModernUI.Windows.Controls;

namespace PeldeRen.Client.Pages.User {
    internal enum AirStatus {
        NotWatchedYet,
        WatchedAlready,
        NotOnAir
    }
}
