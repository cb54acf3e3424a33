// Stand-in for the host's plug-in framework SE.DataAcquisition.Udf.Plugins, written from the plug-in's calls.
namespace SE.DataAcquisition.Udf.Plugins
{
  /// <summary>
  /// Base of a plug-in's device, which hands the host a tag processor for each tag.
  /// </summary>
  public abstract class Device
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="Device"/> class.
    /// </summary>
    /// <param name="deviceId">The device id.</param>
    protected Device(int deviceId)
    {
      this.DeviceId = deviceId;
    }

    /// <summary>
    /// Gets the device id.
    /// </summary>
    public int DeviceId { get; }

    /// <summary>
    /// Called by the host at the beginning of each batch.
    /// </summary>
    public virtual void InitializeBatch()
    {
    }

    /// <summary>
    /// Gets the tag processor of a tag, as the host asks for it.
    /// </summary>
    /// <param name="tag">The tag.</param>
    /// <returns>The tag processor, or null where the device has none for the tag.</returns>
    public TagProcessor GetTagProcessor(string tag)
    {
      return this.GetNewTagProcessor(tag);
    }

    /// <summary>
    /// Builds the tag processor of a tag.
    /// </summary>
    /// <param name="tag">The tag.</param>
    /// <returns>TagProcessor object, or null.</returns>
    protected abstract TagProcessor GetNewTagProcessor(string tag);
  }
}
