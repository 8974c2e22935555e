/*
 * Keeps the per-user Run registry value in step with the auto-start toggle. The constructor checks
 * the box when the value exists, and a click either writes the quoted path of AutoStart.bat in the
 * current working folder or removes the value.
 */
using System.IO;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;

namespace MiniScreenProject.UserCtrl
{
    /// <summary>
    /// SystemSetting.xaml 的交互逻辑: starting with Windows runs the AutoStart.bat that
    /// MainWindow.WriteBat writes in the working folder at every start.
    /// </summary>
    public partial class SystemSetting : UserControl
    {
        private const string RunKey = @"Software\Microsoft\Windows\CurrentVersion\Run";
        private const string ValueName = "MiniScreenProject";

        public SystemSetting()
        {
            InitializeComponent();
            // OpenSubKey gives null when the Run key is absent, so the box then shows unchecked.
            using (var key = Registry.CurrentUser.OpenSubKey(RunKey))
                AutoStartTog.IsChecked = key?.GetValue(ValueName) != null;
        }

        private void AutoStartClick(object sender, RoutedEventArgs e)
        {
            using (var key = Registry.CurrentUser.CreateSubKey(RunKey))
            {
                // The path comes from the working folder at the moment of the click.
                if (AutoStartTog.IsChecked == true)
                    key.SetValue(ValueName, "\"" + Directory.GetCurrentDirectory() + @"\AutoStart.bat" + "\"");
                else
                    key.DeleteValue(ValueName, false);
            }
        }
    }
}
