using System;
using System.Runtime.InteropServices;
using System.Text;

namespace PeldeRen.Client
{
    /// <summary>
    /// Whether the program runs as a packaged (store) app; apart from App, so code without WPF reads it too.
    /// </summary>
    internal static class PackageIdentity
    {
        private const int AppModelErrorNoPackage = 15700;

        public static bool IsUwp { get; } = HasPackageIdentity();

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        private static extern int GetCurrentPackageFullName(ref int packageFullNameLength, StringBuilder packageFullName);

        private static bool HasPackageIdentity()
        {
            try
            {
                var length = 0;
                return GetCurrentPackageFullName(ref length, null) != AppModelErrorNoPackage;
            }
            catch (Exception e) when (e is EntryPointNotFoundException || e is DllNotFoundException)
            {
                // Before Windows 8 there are no packages.
                return false;
            }
        }
    }
}
