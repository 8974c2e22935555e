namespace MiniScreenProject.Utils;

/// <summary>
/// Frames sent to the screen, laid out like MainWindow's p_cmd_t family: Flag, CmdId and three
/// Params, then the payload.
/// </summary>
public static class ByteOperation
{
    /// <summary>
    /// Clock sync, command 4. A char marshals to one byte, so the frame is 16 bytes.
    /// </summary>
    public struct p_data_cmd_t
    {
        public uint Flag;
        public byte CmdId;
        public byte Param;
        public byte Param1;
        public byte Param2;
        public ushort year;
        public char month;
        public char day;
        public char hour;
        public char minute;
        public char second;
        public byte Param3;
    }

    /// <summary>
    /// Sensor values, command 3: 32 bytes, RefreshPeriod in milliseconds at offset 28.
    /// </summary>
    public struct pdate_data_cmd_t
    {
        public uint Flag;
        public byte CmdId;
        public byte Param;
        public byte Param1;
        public byte Param2;
        public ushort CpuTemp;
        public ushort CpuFreq;
        public ushort CpuFan;
        public ushort GpuTemp;
        public ushort GpuFreq;
        public ushort GpuFan;
        public ushort RamTemp;
        public ushort RamFreq;
        public ushort DiskTemp;
        public ushort Flags;
        public int RefreshPeriod;
    }
}
