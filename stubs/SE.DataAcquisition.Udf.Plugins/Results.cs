// Stand-in for the host's plug-in framework SE.DataAcquisition.Udf.Plugins, written from the plug-in's calls.
namespace SE.DataAcquisition.Udf.Plugins
{
  /// <summary>
  /// The status of the plug-in's work.
  /// </summary>
  public enum CompletionStatus
  {
    /// <summary>
    /// The work was done.
    /// </summary>
    Okay,
  }

  /// <summary>
  /// The device's answer to a request; one that is not okay holds no value.
  /// </summary>
  public class ResultToPlugin
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="ResultToPlugin"/> class.
    /// </summary>
    /// <param name="isOkay">Whether the request succeeded.</param>
    public ResultToPlugin(bool isOkay)
    {
      this.IsOkay = isOkay;
    }

    /// <summary>
    /// Gets a value indicating whether the request succeeded.
    /// </summary>
    public bool IsOkay { get; }
  }

  /// <summary>
  /// The registers that a Modbus read answered.
  /// </summary>
  public class ResultToPluginRegisters : ResultToPlugin
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="ResultToPluginRegisters"/> class.
    /// </summary>
    /// <param name="value">The registers read.</param>
    public ResultToPluginRegisters(ushort[] value)
      : base(true)
    {
      this.Value = value;
    }

    /// <summary>
    /// Gets the registers read.
    /// </summary>
    public ushort[] Value { get; }
  }

  /// <summary>
  /// The values that a native read answered.
  /// </summary>
  public class ResultToPluginNativeValues : ResultToPlugin
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="ResultToPluginNativeValues"/> class.
    /// </summary>
    /// <param name="rawValue">An object[] with one value a handle.</param>
    public ResultToPluginNativeValues(object rawValue)
      : base(true)
    {
      this.RawValue = rawValue;
    }

    /// <summary>
    /// Gets an object[] with one value a handle.
    /// </summary>
    public object RawValue { get; }
  }

  /// <summary>
  /// The strings that an info query answered.
  /// </summary>
  public class ResultToPluginStrings : ResultToPlugin
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="ResultToPluginStrings"/> class.
    /// </summary>
    /// <param name="value">The answers.</param>
    public ResultToPluginStrings(string[] value)
      : base(true)
    {
      this.Value = value;
    }

    /// <summary>
    /// Gets the answers.
    /// </summary>
    public string[] Value { get; }
  }

  /// <summary>
  /// The plug-in's answer to the host.
  /// </summary>
  public abstract class ResultFromPlugin
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="ResultFromPlugin"/> class.
    /// </summary>
    /// <param name="status">The status.</param>
    protected ResultFromPlugin(CompletionStatus status)
    {
      this.Status = status;
    }

    /// <summary>
    /// Gets the status.
    /// </summary>
    public CompletionStatus Status { get; }
  }

  /// <summary>
  /// An answer that is only a status.
  /// </summary>
  public class ResultFromPluginJustStatus : ResultFromPlugin
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="ResultFromPluginJustStatus"/> class.
    /// </summary>
    /// <param name="status">The status.</param>
    public ResultFromPluginJustStatus(CompletionStatus status)
      : base(status)
    {
    }
  }

  /// <summary>
  /// The records that a log poll found.
  /// </summary>
  public class ResultFromPluginLogPoll : ResultFromPlugin
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="ResultFromPluginLogPoll"/> class.
    /// </summary>
    /// <param name="cookie">Where the next poll goes on, or null.</param>
    /// <param name="entriesLeft">How many entries are left to poll.</param>
    /// <param name="records">The records.</param>
    public ResultFromPluginLogPoll(object cookie, int entriesLeft, LogRecord[] records)
      : base(CompletionStatus.Okay)
    {
      this.Records = records;
    }

    /// <summary>
    /// Gets the records.
    /// </summary>
    public LogRecord[] Records { get; }
  }
}
