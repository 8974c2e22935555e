// Stand-in for the CPUID sensor SDK and its C# wrapper, which no package registry serves.
// It reads its sensors from sensors.txt in the program's folder, one sensor a line:
// device;class;name;value, where class is a CPUIDSDK_SENSOR_TYPE or SensorDeviceType name.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace CPUIDSDKWrapper;

public enum CPUIDSDK_SENSOR_TYPE
{
    SE_Usage,
    SE_Power
}

public enum SensorDeviceType
{
    SDT_MAINBOARD,
    SDT_CPU,
    SDT_FAN,
    SDT_CLOCK,
    SDT_LOAD,
    SDT_POWER
}

public class CPUIDSDK
{
    public const float MAX_FLOAT = float.MaxValue;

    private sealed class Sensor
    {
        public int Device;
        public string DeviceName = "";
        public string Class = "";
        public string Name = "";
        public float Value;
    }

    private List<Sensor> sensors = new();

    /// <summary>
    /// Reads sensors.txt anew; a missing file leaves no devices. The list is swapped whole, so a
    /// reader on another thread sees either the old readings or the new ones.
    /// </summary>
    public void RefreshInformation()
    {
        var file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sensors.txt");
        var deviceNames = new List<string>();
        var newSensors = new List<Sensor>();
        if (File.Exists(file))
        {
            foreach (var line in File.ReadAllLines(file))
            {
                var parts = line.Split(';');
                if (parts.Length < 4 ||
                    !float.TryParse(parts[3], NumberStyles.Float, CultureInfo.InvariantCulture, out var value))
                    continue;
                var deviceName = parts[0].Trim();
                if (!deviceNames.Contains(deviceName))
                    deviceNames.Add(deviceName);
                newSensors.Add(new Sensor
                {
                    Device = deviceNames.IndexOf(deviceName),
                    DeviceName = deviceName,
                    Class = parts[1].Trim(),
                    Name = parts[2].Trim(),
                    Value = value
                });
            }
        }

        sensors = newSensors;
    }

    public void Close()
    {
        sensors = new List<Sensor>();
    }

    public void DestroyInstance()
    {
        Close();
    }

    /// <summary>
    /// The first sensor of that SE_ class, with its device and its index among that device's
    /// sensors of the same class; -MAX_FLOAT when there is none.
    /// </summary>
    public float GetSensorTypeValue(int type, ref int device, ref int index)
    {
        var all = sensors;
        var sensor = all.FirstOrDefault(s => s.Class == ((CPUIDSDK_SENSOR_TYPE)type).ToString());
        if (sensor == null)
            return -MAX_FLOAT;
        device = sensor.Device;
        index = all.Where(s => s.Device == sensor.Device && s.Class == sensor.Class).ToList().IndexOf(sensor);
        return sensor.Value;
    }

    public bool IS_F_DEFINED(float value)
    {
        return value > -MAX_FLOAT;
    }

    public int GetNumberOfDevices()
    {
        var all = sensors;
        return all.Count == 0 ? 0 : all.Max(s => s.Device) + 1;
    }

    public string GetDeviceName(int device)
    {
        return sensors.FirstOrDefault(s => s.Device == device)?.DeviceName ?? "";
    }

    public int GetNumberOfSensors(int device, int sensorClass)
    {
        return Of(sensors, device, sensorClass).Count;
    }

    public bool GetSensorInfos(int device, int index, int sensorClass, ref int id, ref string name, ref int flags,
        ref float value, ref float min, ref float max)
    {
        var list = Of(sensors, device, sensorClass);
        if (index < 0 || index >= list.Count)
            return false;
        var sensor = list[index];
        id = index;
        name = sensor.Name;
        flags = 0;
        value = sensor.Value;
        min = sensor.Value;
        max = sensor.Value;
        return true;
    }

    private static List<Sensor> Of(List<Sensor> all, int device, int sensorClass)
    {
        var className = ((SensorDeviceType)sensorClass).ToString();
        return all.Where(s => s.Device == device && s.Class == className).ToList();
    }
}
