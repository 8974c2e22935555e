// Stand-in for the HandyControl UI library, which no package registry here serves: its message box.
using System.Windows;

namespace HandyControl.Controls;

public static class MessageBox
{
    /// <summary>
    /// Hands on to the system message box, which builds no WPF window, so worker threads may call
    /// it as well as the UI thread.
    /// </summary>
    public static MessageBoxResult Show(string messageBoxText)
    {
        return System.Windows.MessageBox.Show(messageBoxText);
    }
}
