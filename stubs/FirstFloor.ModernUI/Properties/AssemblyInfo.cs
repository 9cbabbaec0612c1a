// Stand-in for FirstFloor.ModernUI's assembly attributes: theme styles and the XAML namespace.
using System.Windows;
using System.Windows.Markup;

[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
[assembly: XmlnsDefinition("http://firstfloorsoftware.com/ModernUI", "FirstFloor.ModernUI.Windows.Controls")]
[assembly: XmlnsPrefix("http://firstfloorsoftware.com/ModernUI", "mui")]
