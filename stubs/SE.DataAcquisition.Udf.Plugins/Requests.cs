// Stand-in for the host's plug-in framework SE.DataAcquisition.Udf.Plugins, written from the plug-in's calls.
namespace SE.DataAcquisition.Udf.Plugins
{
  /// <summary>
  /// A request from the plug-in to the device.
  /// </summary>
  public abstract class RequestFromPlugin
  {
  }

  /// <summary>
  /// Reads holding registers over Modbus.
  /// </summary>
  public class RequestFromPluginModbusRead : RequestFromPlugin
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="RequestFromPluginModbusRead"/> class.
    /// </summary>
    /// <param name="address">The zero-based address of the first register.</param>
    /// <param name="count">How many registers.</param>
    public RequestFromPluginModbusRead(ushort address, ushort count)
    {
      this.Address = address;
      this.Count = count;
    }

    /// <summary>
    /// Gets the zero-based address of the first register.
    /// </summary>
    public ushort Address { get; }

    /// <summary>
    /// Gets how many registers are read.
    /// </summary>
    public ushort Count { get; }
  }

  /// <summary>
  /// Reads the device's native values by handle.
  /// </summary>
  public class RequestFromPluginNativeRead : RequestFromPlugin
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="RequestFromPluginNativeRead"/> class.
    /// </summary>
    /// <param name="handles">The handles.</param>
    public RequestFromPluginNativeRead(string[] handles)
    {
      this.Handles = handles;
    }

    /// <summary>
    /// Gets the handles.
    /// </summary>
    public string[] Handles { get; }
  }

  /// <summary>
  /// Queries the host, such as GET and PUT of the instance storage.
  /// </summary>
  public class RequestFromPluginInfoQuery : RequestFromPlugin
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="RequestFromPluginInfoQuery"/> class.
    /// </summary>
    /// <param name="queries">The queries.</param>
    public RequestFromPluginInfoQuery(params string[] queries)
    {
      this.Queries = queries;
    }

    /// <summary>
    /// Gets the queries.
    /// </summary>
    public string[] Queries { get; }
  }
}
