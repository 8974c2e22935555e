using System.Windows;
using System.Windows.Controls;
using MiniScreenProject.Properties;

namespace MiniScreenProject.UserCtrl
{
    /// <summary>
    /// TFT.xaml 的交互逻辑: the screen switch, the items the screen shows and the switching speed.
    /// Each control starts from Settings.Default, and only a change by the user is stored and
    /// saved, so building the page sends nothing to the screen.
    /// </summary>
    public partial class TFT : UserControl
    {
        public TFT()
        {
            InitializeComponent();
            SwitchTog.IsChecked = Settings.Default.SwitchTog;
            foreach (CheckBox item in ShowItems.Children)
                item.IsChecked = (bool)Settings.Default[(string)item.Tag];
            Speed.Value = Settings.Default.SwitchingSpeed;
            Speed.ValueChanged += SpeedChanged;
        }

        /// <summary>
        /// Only opening the port sends the on command, so a change sends on or off here at once.
        /// </summary>
        private void SwitchClick(object sender, RoutedEventArgs e)
        {
            Settings.Default.SwitchTog = SwitchTog.IsChecked == true;
            Settings.Default.Save();
            if (Settings.Default.SwitchTog)
                MainWindow.OpenTFT();
            else
                MainWindow.CloseTFT();
        }

        /// <summary>
        /// Each box's Tag names its setting, which OrganizeTftShow packs into the frame's Flags.
        /// </summary>
        private void ShowItemClick(object sender, RoutedEventArgs e)
        {
            var item = (CheckBox)sender;
            Settings.Default[(string)item.Tag] = item.IsChecked == true;
            Settings.Default.Save();
        }

        private void SpeedChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            Settings.Default.SwitchingSpeed = (int)Speed.Value;
            Settings.Default.Save();
        }
    }
}
