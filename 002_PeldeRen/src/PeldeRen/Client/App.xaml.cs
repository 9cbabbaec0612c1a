using System.Windows;

namespace PeldeRen.Client
{
    public partial class App : Application
    {
        public static bool IsUwp { get; set; }
    }
}
