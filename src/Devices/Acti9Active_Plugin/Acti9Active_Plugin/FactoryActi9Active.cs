namespace SE.DataAcquisition.DeviceDrivers.Acti9Active
{
  using SE.DataAcquisition.Udf.Plugins;

  /// <summary>
  /// Factory class for device
  /// </summary>
  public class FactoryActi9Active : DeviceFactory
  {
    /// <summary>
    /// Which version of DLL Framework was this plugin written for?
    /// </summary>
    protected override int SupportedFrameworkVersion
    {
      get { return 2; }
    }

    /// <summary>
    /// Implementing method that instantiates specific device.
    /// </summary>
    /// <param name="deviceId">The device ID.</param>
    /// <returns>Device object.</returns>
    public override Device GetNewDeviceObject(int deviceId)
    {
      // Every device comes out as DeviceActi9Active, which TagProcessorEventLog casts to without a
      // type check.
      return new DeviceActi9Active(deviceId);
    }
  }
}
