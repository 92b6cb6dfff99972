// Stand-in for the MauiIcons packages (not served here): the icon view and the Cupertino markup
// extension that MainPage.xaml uses. It draws no glyph: the icon is a plain, empty placeholder view.
using Microsoft.Maui.Controls.Xaml;

[assembly: XmlnsDefinition("http://www.aathifmahir.com/dotnet/2022/maui/icons", "MauiIcons.Core")]

namespace MauiIcons.Core
{
    public enum AnimationType { None, Rotate }

    public class MauiIcon : ContentView
    {
        public object Icon { get; set; }

        public AnimationType EntranceAnimationType { get; set; }
    }
}

namespace MauiIcons.Cupertino
{
    /// <summary>Gives the icon of the Cupertino set, here only its name.</summary>
    public class CupertinoExtension : IMarkupExtension
    {
        public object ProvideValue(IServiceProvider serviceProvider) => "Cupertino";
    }
}
