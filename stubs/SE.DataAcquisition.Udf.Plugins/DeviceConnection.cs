// Stand-in for the host's connection to one Acti9 Active and to its instance storage, written from the plug-in's calls.
namespace SE.DataAcquisition.Udf.Plugins
{
  using System;
  using System.Collections.Generic;
  using System.IO;
  using System.Linq;

  /// <summary>
  /// The host's connection to a simulated device, whose points the host sets by name, and to a storage file.
  /// </summary>
  public class DeviceConnection : IDevice
  {
    private readonly IDictionary<string, string> points;
    private readonly string storagePath;
    private readonly Dictionary<string, string> storage = new Dictionary<string, string>();

    /// <summary>
    /// Initializes a new instance of the <see cref="DeviceConnection"/> class.
    /// </summary>
    /// <param name="device">The plug-in's device object.</param>
    /// <param name="points">The device's values: a register by its number, a native value by its handle.</param>
    /// <param name="storagePath">The storage file, one Storage.id=value line an entry; it may not exist yet.</param>
    public DeviceConnection(Device device, IDictionary<string, string> points, string storagePath)
    {
      this.Device = device;
      this.points = points;
      this.storagePath = storagePath;
      if (File.Exists(storagePath))
      {
        foreach (string line in File.ReadAllLines(storagePath))
        {
          int equals = line.IndexOf('=');
          if (equals > 0)
          {
            this.storage[line.Substring(0, equals)] = line.Substring(equals + 1);
          }
        }
      }
    }

    /// <summary>
    /// Gets the plug-in's device object.
    /// </summary>
    public Device Device { get; }

    /// <summary>
    /// Sends several requests to the device.
    /// </summary>
    /// <param name="requests">The requests.</param>
    /// <returns>Their results, in order.</returns>
    public ResultToPlugin[] Send(params RequestFromPlugin[] requests)
    {
      return requests.Select(this.Send).ToArray();
    }

    /// <summary>
    /// Sends one request to the device.
    /// </summary>
    /// <param name="request">The request.</param>
    /// <returns>Its result.</returns>
    public ResultToPlugin Send(RequestFromPlugin request)
    {
      RequestFromPluginModbusRead modbusRead = request as RequestFromPluginModbusRead;
      if (modbusRead != null)
      {
        return this.ReadRegisters(modbusRead.Address + 1, modbusRead.Count);
      }

      RequestFromPluginNativeRead nativeRead = request as RequestFromPluginNativeRead;
      if (nativeRead != null)
      {
        return new ResultToPluginNativeValues(nativeRead.Handles.Select(this.ReadNative).ToArray());
      }

      RequestFromPluginInfoQuery infoQuery = request as RequestFromPluginInfoQuery;
      return infoQuery != null ? this.Query(infoQuery.Queries) : new ResultToPlugin(false);
    }

    private ResultToPlugin ReadRegisters(int first, int count)
    {
      ushort[] registers = new ushort[count];
      for (int i = 0; i < count; i++)
      {
        string value;
        if (!this.points.TryGetValue((first + i).ToString(), out value) || !ushort.TryParse(value, out registers[i]))
        {
          return new ResultToPlugin(false);
        }
      }

      return new ResultToPluginRegisters(registers);
    }

    private object ReadNative(string handle)
    {
      string value;
      bool flag;
      if (!this.points.TryGetValue(handle, out value))
      {
        return null;
      }

      return bool.TryParse(value, out flag) ? (object)flag : value;
    }

    private ResultToPlugin Query(string[] queries)
    {
      List<string> answers = new List<string>();
      bool stored = false;
      bool isOkay = true;
      foreach (string query in queries)
      {
        string key = query.Substring(Math.Min(4, query.Length));
        int equals = key.IndexOf('=');
        string value;
        if (!key.StartsWith("Storage.", StringComparison.Ordinal))
        {
          isOkay = false;
        }
        else if (query.StartsWith("GET ", StringComparison.Ordinal) && this.storage.TryGetValue(key, out value))
        {
          answers.Add(value);
        }
        else if (query.StartsWith("PUT ", StringComparison.Ordinal) && equals > 0)
        {
          value = key.Substring(equals + 1);
          this.storage[key.Substring(0, equals)] = value;
          answers.Add(value);
          stored = true;
        }
        else
        {
          isOkay = false;
        }
      }

      if (stored)
      {
        File.WriteAllLines(this.storagePath, this.storage.Select(entry => entry.Key + "=" + entry.Value));
      }

      return isOkay ? new ResultToPluginStrings(answers.ToArray()) : new ResultToPlugin(false);
    }
  }
}
