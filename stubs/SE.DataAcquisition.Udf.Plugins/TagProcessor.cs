// Stand-in for the host's plug-in framework SE.DataAcquisition.Udf.Plugins, written from the plug-in's calls.
namespace SE.DataAcquisition.Udf.Plugins
{
  /// <summary>
  /// Base of a plug-in's tag processor, which the host polls for log records.
  /// </summary>
  public abstract class TagProcessor
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="TagProcessor"/> class.
    /// </summary>
    /// <param name="tag">The tag.</param>
    protected TagProcessor(string tag)
    {
      this.Tag = tag;
    }

    /// <summary>
    /// Gets the tag.
    /// </summary>
    public string Tag { get; }

    /// <summary>
    /// Prepares the log before the first poll.
    /// </summary>
    /// <param name="device">The connection to the device.</param>
    /// <returns>The status.</returns>
    public abstract ResultFromPlugin InitializeLogConfiguration(IDevice device);

    /// <summary>
    /// Polls the log for new records.
    /// </summary>
    /// <param name="device">The connection to the device.</param>
    /// <param name="maxNumberOfEntries">Max entries that the host can take.</param>
    /// <param name="doDownload">True if data should be downloaded, otherwise false.</param>
    /// <returns>The records, or a status.</returns>
    public abstract ResultFromPlugin PollLog(IDevice device, int maxNumberOfEntries, bool doDownload);
  }
}
