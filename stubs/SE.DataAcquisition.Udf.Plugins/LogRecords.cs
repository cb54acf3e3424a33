// Stand-in for the host's plug-in framework SE.DataAcquisition.Udf.Plugins, written from the plug-in's calls.
namespace SE.DataAcquisition.Udf.Plugins
{
  using System;

  /// <summary>
  /// How the device's clock stands to the host's.
  /// </summary>
  public class TimesyncInfo
  {
  }

  /// <summary>
  /// The time of a record.
  /// </summary>
  public class Timestamp
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="Timestamp"/> class.
    /// </summary>
    /// <param name="timesyncInfo">How the device's clock stands to the host's.</param>
    /// <param name="time">The time.</param>
    public Timestamp(TimesyncInfo timesyncInfo, DateTime time)
    {
      this.Time = time;
    }

    /// <summary>
    /// Gets the time.
    /// </summary>
    public DateTime Time { get; }
  }

  /// <summary>
  /// A record of a log.
  /// </summary>
  public abstract class LogRecord
  {
  }

  /// <summary>
  /// A record of an event log: one change of an event's state.
  /// </summary>
  public class LogRecordEvent : LogRecord
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="LogRecordEvent"/> class.
    /// </summary>
    /// <param name="timestamp">The time of the change.</param>
    /// <param name="eventId">The event id.</param>
    /// <param name="eventTypeId">The id of the kind of event.</param>
    /// <param name="state">The state: 22 active, 38 inactive.</param>
    /// <param name="deviceOutputMask">The device's output mask.</param>
    /// <param name="priority">The priority.</param>
    /// <param name="eventName">The event's name.</param>
    /// <param name="causeH">The cause handle.</param>
    /// <param name="causeValue">The cause value.</param>
    /// <param name="effectH">The effect handle.</param>
    /// <param name="effectValue">The effect value.</param>
    public LogRecordEvent(Timestamp timestamp, int eventId, int eventTypeId, int state, uint deviceOutputMask, int priority, string eventName, string causeH, string causeValue, string effectH, string effectValue)
    {
      this.Timestamp = timestamp;
      this.EventId = eventId;
      this.EventTypeId = eventTypeId;
      this.State = state;
      this.DeviceOutputMask = deviceOutputMask;
      this.CauseH = causeH;
      this.CauseValue = causeValue;
      this.EffectH = effectH;
      this.EffectValue = effectValue;
    }

    /// <summary>
    /// Gets the time of the change.
    /// </summary>
    public Timestamp Timestamp { get; }

    /// <summary>
    /// Gets the event id.
    /// </summary>
    public int EventId { get; }

    /// <summary>
    /// Gets the id of the kind of event.
    /// </summary>
    public int EventTypeId { get; }

    /// <summary>
    /// Gets the state: 22 active, 38 inactive.
    /// </summary>
    public int State { get; }

    /// <summary>
    /// Gets the device's output mask.
    /// </summary>
    public uint DeviceOutputMask { get; }

    /// <summary>
    /// Gets the cause handle.
    /// </summary>
    public string CauseH { get; }

    /// <summary>
    /// Gets the cause value.
    /// </summary>
    public string CauseValue { get; }

    /// <summary>
    /// Gets the effect handle.
    /// </summary>
    public string EffectH { get; }

    /// <summary>
    /// Gets the effect value.
    /// </summary>
    public string EffectValue { get; }
  }
}
