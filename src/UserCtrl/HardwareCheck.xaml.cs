/*
 * Shows live hardware readings in a WPF control. On a tick, each entry of MainWindow.monitor whose
 * key names a ComputerParameter property is converted to that property's type. Null string
 * properties then get defaults, and SetUIValue writes the values to text blocks, gauges and arcs
 * on the dispatcher. Usages above 100 are capped before display, and a missing disk temperature
 * falls back to the RAM temperature.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace MiniScreenProject.UserCtrl
{
    /// <summary>
    /// Interaction logic for HardwareCheck.xaml
    /// </summary>
    public partial class HardwareCheck : UserControl
    {
        public HardwareCheck()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Reflects over ComputerParameter's public properties; any string property still null
        /// becomes "0", so labels show a digit instead of nothing.
        /// </summary>
        private static void SetDefaultValues(Model.ComputerParameter cp)
        {
            var properties = cp.GetType().GetProperties();
            foreach (var property in properties)
            {
                var value = property.GetValue(cp);
                if (value == null)
                {
                    if (property.PropertyType == typeof(string))
                    {
                        property.SetValue(cp, "0");
                    }
                    else if (property.PropertyType == typeof(int))
                    {
                        property.SetValue(cp, 0);
                    }
                }
            }
        }
        /// <summary>
        /// Builds a fresh ComputerParameter each tick; an exception from reflection or conversion
        /// is swallowed and that tick is skipped, but work queued by SetUIValue runs later, outside
        /// this try.
        /// </summary>
        private void timer_Tick(object sender, EventArgs e)
        {
            try
            {
                Dispatcher.Invoke(() =>
                {
                    Model.ComputerParameter cp = new Model.ComputerParameter();
                    foreach (var item in MainWindow.monitor)
                    {
                        // Keys with no matching property are ignored; a match is converted with
                        // Convert.ChangeType, so a value for an int property becomes an int.
                        if (typeof(Model.ComputerParameter).GetProperty(item.Key) != null)
                        {
                            typeof(Model.ComputerParameter).GetProperty(item.Key).SetValue(cp, Convert.ChangeType(item.Value, typeof(Model.ComputerParameter).GetProperty(item.Key).PropertyType));
                        }
                    }
                    // Defaults are applied before SetUIValue, which parses several of these
                    // strings as numbers.
                    SetDefaultValues(cp);
                    SetUIValue(cp);
                });
            }
            catch
            {
            }

        }

        /// <summary>
        /// Queues the update on the dispatcher without waiting for it; the clamping below changes
        /// the passed object in place.
        /// </summary>
        public void SetUIValue(Model.ComputerParameter computer)
        {
            this.Dispatcher.BeginInvoke(new Action(delegate
            {
                // Any usage over 100 is capped at 99.8, e.g. 130 becomes 99.8, keeping gauges and
                // arcs in range.
                if (Convert.ToDouble(computer.CpuUsage) > 100)
                {
                    computer.CpuUsage = "99.8";
                }
                if (Convert.ToDouble(computer.GpuUsage) > 100)
                {
                    computer.GpuUsage = "99.8";
                }
                if (Convert.ToDouble(computer.RamUsage) > 100)
                {
                    computer.RamUsage = "99.8";
                }
                if (Convert.ToDouble(computer.DiskUsage) > 100)
                {
                    computer.DiskUsage = "99.8";
                }

                CPUText.Text = computer.CpuTemp;
                C1.Value = Convert.ToDouble(computer.CpuUsage);
                CT1.Text = computer.CpuUsage + " %";

                CT2.Text = computer.CpuFreq + " MHz";
                C2.Value = Convert.ToDouble(computer.CpuFreq);

                CT3.Text = computer.CpuFan + " RPM";
                C3.Value = Convert.ToDouble(computer.CpuFan);


                CT4.Text = computer.CpuPower + " W";
                C4.Value = Convert.ToDouble(computer.CpuPower);

                GPUText.Text = computer.GpuTemp;
                GT1.Text = computer.GpuUsage + " %";
                G1.Value = Convert.ToDouble(computer.GpuUsage);

                GT3.Text = computer.GpuFan + " RPM";
                G3.Value = Convert.ToDouble(computer.GpuFan);

                GT4.Text = computer.GpuPower + " W";
                G4.Value = Convert.ToDouble(computer.GpuPower);


                RAMText.Text = computer.RamTemp;
                RT1.Text = computer.RamUsage + " %";
                R1.Value = Convert.ToDouble(computer.RamUsage);

                // An empty or "0" disk temperature is replaced by the RAM temperature.
                if (string.IsNullOrEmpty(computer.DiskTemp) || computer.DiskTemp == "0")
                {
                    DISKText.Text = computer.RamTemp;
                }
                else
                {
                    DISKText.Text = computer.DiskTemp;
                }
                DS1.Value = Convert.ToDouble(computer.DiskUsage);
                DISK2.Text = computer.DiskUsage + " %";

                // Maps a 0–100 usage to degrees: 45 gives 45 / 100 * 360 = 162, and the capped
                // 99.8 gives 359.28, just short of a full ring.
                CPU.EndAngle = Convert.ToDouble(computer.CpuUsage) / 100 * 360;
                GPU.EndAngle = Convert.ToDouble(computer.GpuUsage) / 100 * 360;
                RAM.EndAngle = Convert.ToDouble(computer.RamUsage) / 100 * 360;
                DISK.EndAngle = Convert.ToDouble(computer.DiskUsage) / 100 * 360;
            }), null);
        }

        private void InitEvent(object sender, RoutedEventArgs e)
        {

        }
    }
}
