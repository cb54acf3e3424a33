namespace SE.DataAcquisition.DeviceDrivers.Acti9Active.Tests
{
  using System;
  using System.Collections.Generic;
  using System.IO;
  using System.Linq;
  using SE.DataAcquisition.Udf.Plugins;
  using Xunit;

  /// <summary>
  /// The plug-in's jobs, run as the host joins them, on a storage file in a temporary folder.
  /// </summary>
  public sealed class TagProcessorEventLogTests : IDisposable
  {
    /// <summary>
    /// xUnit creates a new instance per test, so each test gets its own storage file and no stored
    /// states leak between tests.
    /// </summary>
    private readonly string storagePath = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt");
    /// <summary>
    /// NothingIsLoggedWithoutLoggingOrValidBits sets this point to false to turn logging off. It
    /// starts true so the other tests log.
    /// </summary>
    private readonly Dictionary<string, string> points = new Dictionary<string, string> { { "155189250", "true" } };
    private Device device;
    private TagProcessor processor;
    private DeviceConnection connection;

    /// <summary>
    /// Deletes the storage file.
    /// </summary>
    public void Dispose()
    {
      // File.Delete does not throw when the file was never written.
      File.Delete(this.storagePath);
    }

    /// <summary>
    /// Load and tag lookup.
    /// </summary>
    [Fact]
    public void FactoryGivesDeviceWhoseEventLogTagsGetTheEventLogProcessor()
    {
      Device loaded = new FactoryActi9Active().CreateDevice(1);
      Assert.IsType<DeviceActi9Active>(loaded);
      Assert.IsType<TagProcessorEventLog>(loaded.GetTagProcessor("EVENT LOG 2"));
      Assert.Null(loaded.GetTagProcessor("Trend Log"));
    }

    /// <summary>
    /// Restore, and a stored state that is not a state name.
    /// </summary>
    [Fact]
    public void RestoredStatesDecideWhatIsLogged()
    {
      // Written before Start because the connection reads the file only when it is built.
      // 33000001, restored as Active, is not logged again on becoming active. 33000002 holds an
      // unknown name and logs 22 as if it were new.
      File.WriteAllLines(this.storagePath, new[] { "Storage.33000001=Active", "Storage.33000002=Broken" });
      this.Start();
      Assert.Equal("33000002:22", this.Poll("3298=3 3299=0 3300=3 3301=0"));
      Assert.Equal("33000001:38 33000002:38", this.Poll("3300=0"));
    }

    /// <summary>
    /// Poll.
    /// </summary>
    [Fact]
    public void PollLogsEachChangeOnceAndPersistsTheStates()
    {
      this.Start();
      LogRecordEvent[] records = this.PollRecords("3298=3 3299=0 3300=3 3301=0");
      Assert.Equal(
        new[] { "33000001 22 H:10002 H:20002", "33000002 22 H:10003 H:20016" },
        records.Select(r => string.Join(" ", r.EventId, r.State, r.CauseH, r.EffectH)));
      // An empty line still polls. With no point changed, no record is logged.
      Assert.Equal(string.Empty, this.Poll(string.Empty));
      Assert.Equal("33000001:38 33000002:38", this.Poll("3300=0"));
      // Sorted because the file's line order follows the storage dictionary's enumeration.
      Assert.Equal(
        new[] { "Storage.33000001=Inactive", "Storage.33000002=Inactive" },
        File.ReadAllLines(this.storagePath).OrderBy(line => line));
    }

    /// <summary>
    /// 31146001 logs Loss while its bit is 0, and OK when it comes back.
    /// </summary>
    [Fact]
    public void SupplyEventLogsLossAndOk()
    {
      this.Start();
      LogRecordEvent loss = this.PollRecords("31145=1 31146=0").Single();
      LogRecordEvent ok = this.PollRecords("31146=1").Single();
      Assert.Equal("31146001 22 Loss Loss", string.Join(" ", loss.EventId, loss.State, loss.CauseValue, loss.EffectValue));
      Assert.Equal("31146001 38 OK OK", string.Join(" ", ok.EventId, ok.State, ok.CauseValue, ok.EffectValue));
    }

    /// <summary>
    /// 330010001 ignores valid bits, and logs effect Occured, its own cause handles and output mask 0.
    /// </summary>
    [Fact]
    public void TripEventLogsOccured()
    {
      this.Start();
      LogRecordEvent active = this.PollRecords("33001=1").Single();
      LogRecordEvent inactive = this.PollRecords("33001=0").Single();
      Assert.Equal("330010001 22 0 H:10010 Occured", string.Join(" ", active.EventId, active.State, active.DeviceOutputMask, active.CauseH, active.EffectValue));
      Assert.Equal("330010001 38 0 H:10009 Occured", string.Join(" ", inactive.EventId, inactive.State, inactive.DeviceOutputMask, inactive.CauseH, inactive.EffectValue));
    }

    /// <summary>
    /// Nothing is logged while event logging is off or an event's valid bits are off.
    /// </summary>
    [Fact]
    public void NothingIsLoggedWithoutLoggingOrValidBits()
    {
      this.Start();
      // Points persist across polls. 3300 still holds 1 from the first line, so 33000001 logs only
      // once 3298 is back on.
      Assert.Equal(string.Empty, this.Poll("155189250=false 3298=1 3299=0 3300=1 3301=0"));
      Assert.Equal(string.Empty, this.Poll("155189250=true 3298=0"));
      Assert.Equal("33000001:22", this.Poll("3298=1"));
    }

    /// <summary>
    /// A register that the device lacks skips its events; the others are still logged.
    /// </summary>
    [Fact]
    public void MissingRegisterSkipsOnlyItsEvents()
    {
      this.Start();
      // 3301 is never set in this test, so the events that read it are skipped while 33190001
      // still logs.
      Assert.Equal("33190001:22", this.Poll("3298=1 3299=0 3300=1 3318=1 3319=1"));
    }

    private void Start()
    {
      this.device = new FactoryActi9Active().CreateDevice(1);
      this.processor = this.device.GetTagProcessor("Event Log");
      this.connection = new DeviceConnection(this.device, this.points, this.storagePath);
      // Every poll below depends on this setup having returned Okay.
      Assert.Equal(CompletionStatus.Okay, this.processor.InitializeLogConfiguration(this.connection).Status);
    }

    private string Poll(string line)
    {
      return string.Join(" ", this.PollRecords(line).Select(r => r.EventId + ":" + r.State));
    }

    private LogRecordEvent[] PollRecords(string line)
    {
      foreach (string pair in line.Split(' ', StringSplitOptions.RemoveEmptyEntries))
      {
        // Only the points that change are set. The rest keep their values from earlier polls of
        // the same test.
        this.points[pair.Split('=')[0]] = pair.Split('=')[1];
      }

      // Matches the host's order: InitializeBatch, then PollLog.
      this.device.InitializeBatch();
      ResultFromPlugin result = this.processor.PollLog(this.connection, 100, true);
      // A result that is not a log poll fails the test with an InvalidCastException.
      return ((ResultFromPluginLogPoll)result).Records.Cast<LogRecordEvent>().ToArray();
    }
  }
}
