/*
 * Checks the byte layout of the two screen frames. Each test fills a frame, copies it to unmanaged
 * memory and back into an array through Marshalled, then asserts the size and the little-endian
 * values at fixed offsets.
 */
using System;
using System.Runtime.InteropServices;
using Xunit;
using static MiniScreenProject.Utils.ByteOperation;

namespace MiniScreenProject.Tests;

/// <summary>
/// Fills each frame as MainWindow does and marshals it as MainWindow.StructToBytes does.
/// </summary>
public class FrameTests
{
    private static byte[] Marshalled<T>(T frame) where T : struct
    {
        // Marshal.SizeOf gives the unmanaged size, where each char counts as one byte under
        // default ANSI struct marshalling, not two.
        var bytes = new byte[Marshal.SizeOf(frame)];
        var ptr = Marshal.AllocHGlobal(bytes.Length);
        Marshal.StructureToPtr(frame, ptr, false);
        Marshal.Copy(ptr, bytes, 0, bytes.Length);
        Marshal.FreeHGlobal(ptr);
        return bytes;
    }

    [Fact]
    public void SensorFrameCarriesValuesFlagsAndRefreshPeriod()
    {
        var bytes = Marshalled(new pdate_data_cmd_t
        {
            Flag = 0x55AA55AA,
            CmdId = 3,
            CpuTemp = 52,
            CpuFreq = 3600,
            DiskTemp = 38,
            Flags = Convert.ToUInt16("1111111110", 2),
            RefreshPeriod = 3 * 1000
        });

        Assert.Equal(32, bytes.Length);
        // The uint 0x55AA55AA is stored little-endian as AA 55 AA 55, and CmdId follows it.
        Assert.Equal(new byte[] { 0xAA, 0x55, 0xAA, 0x55, 3 }, bytes[..5]);
        Assert.Equal(52, BitConverter.ToUInt16(bytes, 8));
        Assert.Equal(3600, BitConverter.ToUInt16(bytes, 10));
        // The eight-byte header plus eight ushorts before DiskTemp put it at 24, Flags at 26 and
        // RefreshPeriod at 28.
        Assert.Equal(38, BitConverter.ToUInt16(bytes, 24));
        // Binary 1111111110 is 0x3FE, with every bit but bit 0 set.
        Assert.Equal(0x3FE, BitConverter.ToUInt16(bytes, 26));
        Assert.Equal(3000, BitConverter.ToInt32(bytes, 28));
    }

    [Fact]
    public void ClockFrameCarriesDateAndTimeOneByteEach()
    {
        var time = new DateTime(2026, 12, 14, 10, 46, 35);
        var bytes = Marshalled(new p_data_cmd_t
        {
            Flag = 0x55AA55AA,
            CmdId = 4,
            year = (ushort)time.Year,
            month = (char)time.Month,
            day = (char)time.Day,
            hour = (char)time.Hour,
            minute = (char)time.Minute,
            second = (char)time.Second
        });

        Assert.Equal(16, bytes.Length);
        Assert.Equal(new byte[] { 0xAA, 0x55, 0xAA, 0x55, 4 }, bytes[..5]);
        Assert.Equal(2026, BitConverter.ToUInt16(bytes, 8));
        // Bytes 10 to 14 are month through second, and Param3 stays zero.
        Assert.Equal(new byte[] { 12, 14, 10, 46, 35, 0 }, bytes[10..]);
    }
}
