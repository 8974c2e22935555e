// Stand-in for the HandyControl UI library, which no package registry here serves: its image selector.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Microsoft.Win32;

[assembly: XmlnsDefinition("https://handyorg.github.io/handycontrol", "HandyControl.Controls")]

namespace HandyControl.Controls;

/// <summary>
/// A click opens a file dialog for images; a pick sets ToolTip to the file's full path and raises
/// ImageSelected.
/// </summary>
public class ImageSelector : Button
{
    public static readonly RoutedEvent ImageSelectedEvent = EventManager.RegisterRoutedEvent(
        nameof(ImageSelected), RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ImageSelector));

    public event RoutedEventHandler ImageSelected
    {
        add => AddHandler(ImageSelectedEvent, value);
        remove => RemoveHandler(ImageSelectedEvent, value);
    }

    protected override void OnClick()
    {
        base.OnClick();
        var dialog = new OpenFileDialog { Filter = "Image files|*.jpg;*.jpeg;*.png;*.bmp" };
        if (dialog.ShowDialog() != true)
            return;
        ToolTip = dialog.FileName;
        RaiseEvent(new RoutedEventArgs(ImageSelectedEvent, this));
    }
}
