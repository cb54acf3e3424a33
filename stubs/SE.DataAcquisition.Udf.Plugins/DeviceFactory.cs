// Stand-in for the host's plug-in framework SE.DataAcquisition.Udf.Plugins, written from the plug-in's calls.
namespace SE.DataAcquisition.Udf.Plugins
{
  using System;

  /// <summary>
  /// Base of a plug-in's factory, through which the host creates its devices.
  /// </summary>
  public abstract class DeviceFactory
  {
    private const int FrameworkVersion = 2;

    /// <summary>
    /// Gets the framework version that the plug-in was written for.
    /// </summary>
    protected abstract int SupportedFrameworkVersion { get; }

    /// <summary>
    /// Creates the plug-in's device object.
    /// </summary>
    /// <param name="deviceId">The device id.</param>
    /// <returns>Device object.</returns>
    public abstract Device GetNewDeviceObject(int deviceId);

    /// <summary>
    /// Checks the plug-in's framework version, then creates its device as the host does.
    /// </summary>
    /// <param name="deviceId">The device id.</param>
    /// <returns>Device object.</returns>
    public Device CreateDevice(int deviceId)
    {
      if (this.SupportedFrameworkVersion > FrameworkVersion)
      {
        throw new NotSupportedException(string.Format(
          "The plug-in was written for framework version {0}; this framework is version {1}.",
          this.SupportedFrameworkVersion,
          FrameworkVersion));
      }

      return this.GetNewDeviceObject(deviceId);
    }
  }
}
