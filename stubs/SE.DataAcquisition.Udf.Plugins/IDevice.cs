// Stand-in for the host's plug-in framework SE.DataAcquisition.Udf.Plugins, written from the plug-in's calls.
namespace SE.DataAcquisition.Udf.Plugins
{
  /// <summary>
  /// The host's connection to one device, handed to the tag processor.
  /// </summary>
  public interface IDevice
  {
    /// <summary>
    /// Gets the plug-in's device object.
    /// </summary>
    Device Device { get; }

    /// <summary>
    /// Sends one request to the device.
    /// </summary>
    /// <param name="request">The request.</param>
    /// <returns>Its result.</returns>
    ResultToPlugin Send(RequestFromPlugin request);

    /// <summary>
    /// Sends several requests to the device.
    /// </summary>
    /// <param name="requests">The requests.</param>
    /// <returns>Their results, in order.</returns>
    ResultToPlugin[] Send(params RequestFromPlugin[] requests);
  }
}
