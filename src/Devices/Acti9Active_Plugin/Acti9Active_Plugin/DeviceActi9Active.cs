namespace SE.DataAcquisition.DeviceDrivers.Acti9Active
{
  using System.Collections.Generic;
  using SE.DataAcquisition.Udf.Plugins;

  /// <summary>
  /// Class definition for devices
  /// </summary>
  public class DeviceActi9Active : Device
  {
    /// <summary>
    /// Holds the per-device event table, so LastLoggedState carries across polls and tag processors
    /// for the same device.
    /// </summary>
    IList<EventInfo> eventInfo;
    /// <summary>
    /// Initializes a new instance of the <see cref="DeviceActi9Active"/> class.
    /// </summary>
    /// <param name="deviceId">The device id.</param>
    public DeviceActi9Active(int deviceId)
      : base(deviceId)
    {
       // Starts empty. RestorePersistedStates treats an empty list like null and fills it on first
       // use.
       this.EventInfo = new List<EventInfo>();
    }

    internal IList<EventInfo> EventInfo
    {
        get { return this.eventInfo; }
        set { this.eventInfo = value; }
    }

    /// <summary>
    /// Do initialization at beginning of batch.
    /// </summary>
    public override void InitializeBatch()
    {
    }

    /// <summary>
    /// Implementing method that builds tag processor for specific tag.
    /// </summary>
    /// <param name="tag">The tag.</param>
    /// <returns>TagProcessor object.</returns>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
    protected override TagProcessor GetNewTagProcessor(string tag)
    {
      // Matching ignores case under the invariant culture. Any other tag gets null, and a null tag
      // throws here.
      if (tag.StartsWith("Event Log", System.StringComparison.InvariantCultureIgnoreCase))
      {
        return new TagProcessorEventLog(tag);
      }

      return null;
    }
  }
}
