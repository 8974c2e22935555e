/*
 * Holds one snapshot of CPU, GPU, RAM and disk readings, plus a flag and a refresh period, as
 * plain settable string properties with no checks or defaults.
 */
namespace MiniScreenProject.Model
{
    public class ComputerParameter
    {
        public string CpuTemp { get; set; }
        public string CpuUsage { get; set; }
        public string CpuFreq { get; set; }
        public string CpuFan { get; set; }
        public string CpuPower { get; set; }
        public string GpuTemp { get; set; }
        public string GpuUsage { get; set; }
        public string GpuFreq { get; set; }
        public string GpuFan { get; set; }
        public string GpuPower { get; set; }

        public string RamTemp { get; set; }
        public string RamUsage { get; set; }
        public string RamFreq { get; set; }
        public string DiskTemp { get; set; }
        public string DiskUsage { get; set; }

        public string Flag { get; set; }
        /// <summary>
        /// Kept as text like every other property here; nothing in this class parses it or checks
        /// its range.
        /// </summary>
        public string RefreshPeriod { get; set; }
    }
}
