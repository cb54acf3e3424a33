/*
 * Turns the device's event registers into event log records by comparing each masked register bit
 * with the state last logged for it. Once per processor, each event's last logged state is first
 * restored from instance storage, either through InitializeLogConfiguration or on the first
 * PollLog. Each poll then checks a native enable flag and reads a validity register and an event
 * register for every EventInfo. A record is emitted only when a bit moves away from its logged
 * state. The EventInfo list lives on the DeviceActi9Active object and is changed in place, and
 * changed states are written back to storage in one request at the end of the poll.
 */
namespace SE.DataAcquisition.DeviceDrivers.Acti9Active
{
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using System.Reflection;
  using SE.DataAcquisition.Udf.Plugins;

  /// <summary>
  /// The main purpose of the TagProcessor class is to parse a tag, then do what it takes to generate
  /// a log (or whatever else an overloaded method further down requires).
  /// </summary>
  public sealed class TagProcessorEventLog : TagProcessor
  {
    #region Construction and destruction.

    /// <summary>
    /// Initializes a new instance of the <see cref="TagProcessorEventLog"/> class.
    /// </summary>
    /// <param name="tag">The tag.</param>
    public TagProcessorEventLog(string tag)
      : base(tag)
    {
    }

    #endregion

    #region Private Properties

    /// <summary>
    /// Set only by RestorePersistedStates; while it is false, PollLog restores the stored states
    /// before polling, so the storage read happens once per processor instance.
    /// </summary>
    private bool IsCookieRetrieved
    {
      get;
      set;
    }
    #endregion

    #region Public Methods

    /// <summary>
    /// Determine max for for new log and, if supported, logging status.
    /// </summary>
    /// <param name="device">The device.</param>
    /// <returns>ResultFromPlugin interface object.</returns>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
    public override ResultFromPlugin InitializeLogConfiguration(IDevice device)
    {
      // Loads the event table if needed and restores the last logged states, so a later PollLog
      // skips this step.
      return this.RestorePersistedStates(device);
    }

    /// <summary>
    /// Main Poll Log method.
    /// </summary>
    /// <param name="device">The device.</param>
    /// <param name="maxNumberOfEntries">Max entries that DAS can take.</param>
    /// <param name="doDownload">True if data should be downloaded, otherwise false.</param>
    /// <returns>ResultFromPlugin interface object.</returns>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1804:RemoveUnusedLocals", MessageId = "data"), System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Scope = "member", Target = "Tools.Builders.Builder.#.cctor()")]
    public override ResultFromPlugin PollLog(IDevice device, int maxNumberOfEntries, bool doDownload)
    {
      if (!IsCookieRetrieved)
      {
        // A restore status other than Okay is returned unchanged and nothing is polled; the shown
        // RestorePersistedStates reports Okay whenever it completes.
        CompletionStatus status = RestorePersistedStates(device).Status;
        
        if (status != CompletionStatus.Okay)
        {
          return new ResultFromPluginJustStatus(status);
        }
      }

      // Stays empty when logging is disabled or no bit changed, so the poll then returns zero
      // records.
      List<LogRecordEvent> allLogRecords = new List<LogRecordEvent>();
      
      if (IsEventLoggingEnabled(device))
      {
        // Each entry adds at most one key per poll, because the branches below exclude each other
        // or end in continue. The Ids in GetAllEventInfo are distinct, so Add never meets a
        // duplicate key.
        Dictionary<int, EventState> stateChangesMade = new Dictionary<int, EventState>();

        // This is the list kept on the device object, so LastLoggedState, CauseValue and CauseH
        // changes made here carry over to the next poll.
        foreach (EventInfo entry in (device.Device as DeviceActi9Active).EventInfo)
        {

            // Both Modbus reads go out in one Send, validity register first and event register
            // second, each at one less than the configured register number and NumberRegisters
            // long; the indexes below rely on that order.
            ResultToPlugin[] data = device.Send(
            new RequestFromPluginModbusRead((ushort)(entry.ValidRegister - 1), entry.NumberRegisters),
            new RequestFromPluginModbusRead((ushort)(entry.Register - 1), entry.NumberRegisters));


            // If either read fails, the entry is skipped and its logged state is left as is, so
            // the change can still be detected on a later poll.
            if (data[0].IsOkay && data[1].IsOkay)
            {
                // Only the first returned register is masked, even when NumberRegisters is 2.
                int validEventBits = ((data[0] as ResultToPluginRegisters).Value[0] & entry.Mask);
                // Id 330010001 is processed whatever its validity bits are, and its ValidRegister
                // equals its Register, so both reads hit the same address. Every other entry is
                // skipped while none of its masked validity bits is set.
                if(entry.Id == 330010001 || validEventBits != 0)
                {
                    // In the checks below, a value equal to Mask means every masked bit is set and
                    // 0 means none is. Example: Mask 24576 covers the bits 8192 and 16384, so a
                    // value of 8192 matches neither and produces no record.
                    int eventResult = ((data[1] as ResultToPluginRegisters).Value[0] & entry.Mask);
                    // Id 31146001 uses the inverted sense: a clear bit is logged as the active
                    // "Loss" event, and a set bit that follows an active log is logged as the
                    // inactive "OK" event.
                    if (entry.Id == 31146001)
                    {
                        if (eventResult == 0) // Current event state is inactive
                        {
                            // Logging only on a transition stops the same record from repeating on
                            // every poll; None, meaning nothing was stored yet, counts as
                            // inactive, so the first poll that sees the bit clear logs "Loss".
                            if (entry.LastLoggedState == EventState.None || entry.LastLoggedState == EventState.Inactive)
                            {
                                // CauseValue is overwritten on the shared entry, so this Id's
                                // later records carry "Loss" or "OK" instead of the table's
                                // initial text.
                                entry.CauseValue = "Loss";
                                allLogRecords.Add(GetActiveEventInfo(entry, "Loss"));
                                entry.LastLoggedState = EventState.Active;
                                stateChangesMade.Add(entry.Id, entry.LastLoggedState);
                                continue;
                            }
                        }
                        // Also reached when the bit is clear but "Loss" is already logged; that
                        // case falls through and produces nothing.
                        if (eventResult == entry.Mask && entry.LastLoggedState == EventState.Active) // Current event state is active
                        {
                            entry.CauseValue  = "OK";
                            allLogRecords.Add(GetInactiveEventInfo(entry, "OK"));
                            entry.LastLoggedState = EventState.Inactive;
                            stateChangesMade.Add(entry.Id, entry.LastLoggedState);
                            continue;
                        }
                    }
                    else 
                    {
                        // A set bit with a None or Inactive last state produces an Active record;
                        // a set bit whose last state is already Active produces nothing.
                        if (eventResult == entry.Mask) // Current event state is active
                        {
                            if (entry.LastLoggedState == EventState.None || entry.LastLoggedState == EventState.Inactive)
                            {
                                allLogRecords.Add(GetActiveEventInfo(entry, "Active"));
                                entry.LastLoggedState = EventState.Active;
                                stateChangesMade.Add(entry.Id, entry.LastLoggedState);
                                continue;
                            }
                        }
                        // Inactive is logged only after an Active record, so a clear bit whose
                        // state is still None logs nothing and leaves the state at None.
                        if (eventResult == 0 && entry.LastLoggedState == EventState.Active) // Current event state is inactive
                        { 
                            allLogRecords.Add(GetInactiveEventInfo(entry, "Inactive"));
                            entry.LastLoggedState = EventState.Inactive;
                            stateChangesMade.Add(entry.Id, entry.LastLoggedState);
                        }
                        
                    }
                
                    
                }
               
            }
        }

        // Storage is written only when at least one entry changed during this poll.
        if (stateChangesMade.Count > 0)
        {
          PersistStates(device, stateChangesMade);
        }
      }

      // Returns every record produced in this poll, in table order, possibly none.
      return new ResultFromPluginLogPoll(null, 0, allLogRecords.ToArray());
    }
      #endregion

      /// <summary>
      /// Builds an active-state record stamped with the current UTC time, using the numeric value
      /// of EventState.Active as its state and 22 as its output mask. The entry's Id is passed
      /// twice and also as text, followed by its CauseH, CauseValue, EffectH and the effect text.
      /// </summary>
      [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
      public static LogRecordEvent GetActiveEventInfo(EventInfo eventInfo, string effectValue)
      {
          Timestamp when = new Timestamp(new TimesyncInfo(), DateTime.UtcNow);
          uint deviceOutputMask = 22;
          // For Id 330010001 the effect text becomes "Occured" and the mask 0. CauseH is set to
          // "H:10010" on the entry itself, so the change outlives this call.
          if(eventInfo.Id == 330010001)
          {
              eventInfo.CauseH = "H:10010";
              effectValue = "Occured";
              deviceOutputMask = 0;
          }
          
       
          return new LogRecordEvent(
                                    when,
                                    eventInfo.Id,
                                    eventInfo.Id,
                                    (int)EventState.Active,
                                    deviceOutputMask,
                                    0,
                                    eventInfo.Id.ToString(),
                                    eventInfo.CauseH,
                                    eventInfo.CauseValue,
                                    eventInfo.EffectH,
                                    effectValue);             // EffectValue
       

      }

      /// <summary>
      /// Mirrors GetActiveEventInfo for the inactive state, using the numeric value of
      /// EventState.Inactive and output mask 38. Id 330010001 gets CauseH "H:10009", effect
      /// "Occured" and mask 0.
      /// </summary>
      [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
      public static LogRecordEvent GetInactiveEventInfo(EventInfo eventInfo, string effectValue)
      {
          Timestamp when = new Timestamp(new TimesyncInfo(), DateTime.UtcNow);
          uint deviceOutputMask = 38;
          if (eventInfo.Id == 330010001)
          {
              eventInfo.CauseH = "H:10009";
              effectValue = "Occured";
              deviceOutputMask = 0;
          }
          return new LogRecordEvent(
                                    when,
                                    eventInfo.Id,
                                    eventInfo.Id,
                                    (int)EventState.Inactive,
                                    deviceOutputMask,
                                    0,
                                    eventInfo.Id.ToString(),
                                    eventInfo.CauseH,
                                    eventInfo.CauseValue,
                                    eventInfo.EffectH,
                                    effectValue);

      }

    #region Private Helpers
    /// <summary>
    /// Is logging of events supported by this device?
    /// </summary>
    /// <param name="device">The device.</param>
    /// <returns>True if it is, False if not.</returns>
    private static bool IsEventLoggingEnabled(IDevice device)
    {
      bool isEnabled = false;

      // Reads one native item named "155189250"; its first raw value decides whether PollLog
      // examines any register at all.
      ResultToPlugin data = device.Send(new RequestFromPluginNativeRead(new string[] { "155189250" }));


      if (data.IsOkay)
      {
        // RawValue is cast to an object array and only its first element is used.
        object value = ((object[])(data as ResultToPluginNativeValues).RawValue)[0];

        // A failed read, a null value or any type other than bool leaves logging disabled.
        if ((value != null) && (value.GetType() == typeof(bool)))
        {
          isEnabled = (bool)value;
        }
        
      }
      return isEnabled;
    }

    /// <summary>
    /// Retrieve state from instance storage (visible through the device).
    /// </summary>
    /// <param name="device">The device.</param>
    /// <returns>ResultFromPlugin interface object.</returns>
    private ResultFromPlugin RestorePersistedStates(IDevice device)
    {
        // The IDevice must wrap a DeviceActi9Active; the list is kept there so that it outlives
        // this processor.
        DeviceActi9Active acti9Device = device.Device as DeviceActi9Active;
       
        // A null or empty list is replaced with the fixed table, where every LastLoggedState
        // starts at None; a non-empty list is kept and its states are refreshed from storage
        // below.
        if (acti9Device.EventInfo ==  null || acti9Device.EventInfo.Count == 0)
        {
            acti9Device.EventInfo =  GetAllEventInfo();
        }

        foreach (EventInfo entry in acti9Device.EventInfo)
        {
            // Sends one storage query per entry, keyed by Id, for example "GET Storage.33000001".
            ResultToPlugin data = device.Send(new RequestFromPluginInfoQuery(string.Format("GET Storage.{0}", entry.Id)));

            EventState lastEventState;
            // Enum.TryParse accepts the names PersistStates writes, such as "Active", as well as
            // numeric text. After a failed query or unparsable text the entry keeps its current
            // state.
            if (data.IsOkay && Enum.TryParse((data as ResultToPluginStrings).Value[0], out lastEventState))
            {
                entry.LastLoggedState = lastEventState;
            }
        }

        // Set even when some queries failed, so those entries are not queried again by this
        // processor.
        this.IsCookieRetrieved = true;
        return new ResultFromPluginJustStatus(CompletionStatus.Okay);
    }

    /// <summary>
    /// Persist state(s).
    /// </summary>
    /// <param name="device">The device.</param>
    /// <param name="statesToPersist">The states to persist.</param>
    private static void PersistStates(IDevice device, Dictionary<int, EventState> statesToPersist)
    {
      // An empty dictionary sends nothing.
      if (statesToPersist.Count < 1)
      {
        return;
      }

      List<string> sendStrings = new List<string>();

      foreach (KeyValuePair<int, EventState> tuple in statesToPersist)
      {
          // Enum values format as their names, so 33000001 changing to Active becomes "PUT
          // Storage.33000001=Active", text that RestorePersistedStates can parse back.
          sendStrings.Add(string.Format("PUT Storage.{0}={1}", tuple.Key, tuple.Value));
      }
      
      // All changed states go out together in one info query instead of one request per entry.
      device.Send(new RequestFromPluginInfoQuery(sendStrings.ToArray()));
    }

    /// <summary>
    /// Builds a fresh table on each call. Entries that share Register and ValidRegister differ only
    /// by Mask, so each bit of a register is a separate event, and the distinct Ids keep PollLog's
    /// per-poll dictionary free of duplicates.
    /// </summary>
    public static IList<EventInfo> GetAllEventInfo()
    {
        var allEvents = new List<EventInfo>();
        allEvents.Add(new EventInfo { Id = 31146001, Register = 31146, ValidRegister = 31145, Mask = 1, LastLoggedState = EventState.None, CauseH = "H:10001", CauseValue = " ", EffectH = "H:20001", NumberRegisters = 1 });
        allEvents.Add(new EventInfo { Id = 33000001, Register = 3300, ValidRegister = 3298, Mask = 1, LastLoggedState = EventState.None, CauseH = "H:10002", CauseValue = " ", EffectH = "H:20002", NumberRegisters = 2 });
        allEvents.Add(new EventInfo { Id = 33000002, Register = 3300, ValidRegister = 3298, Mask = 2, LastLoggedState = EventState.None, CauseH = "H:10003", CauseValue = " ", EffectH = "H:20016", NumberRegisters = 2 });
        // The only entry whose initial CauseValue is not blank.
        allEvents.Add(new EventInfo { Id = 33000040, Register = 3300, ValidRegister = 3298, Mask = 64, LastLoggedState = EventState.None, CauseH = "H:10011", CauseValue = "< 80% of Nominal", EffectH = "H:20002", NumberRegisters = 2 });
        allEvents.Add(new EventInfo { Id = 33000400, Register = 3300, ValidRegister = 3298, Mask = 1024, LastLoggedState = EventState.None, CauseH = "H:10008", CauseValue = " ", EffectH = "H:20014", NumberRegisters = 2 });
        allEvents.Add(new EventInfo { Id = 33190001, Register = 3319, ValidRegister = 3318, Mask = 1, LastLoggedState = EventState.None, CauseH = "H:10004", CauseValue = " ", EffectH = "H:20003", NumberRegisters = 1 });
        allEvents.Add(new EventInfo { Id = 33190002, Register = 3319, ValidRegister = 3318, Mask = 2, LastLoggedState = EventState.None, CauseH = "H:10004", CauseValue = " ", EffectH = "H:20004", NumberRegisters = 1 });
        allEvents.Add(new EventInfo { Id = 33190010, Register = 3319, ValidRegister = 3318, Mask = 16, LastLoggedState = EventState.None, CauseH = "H:10004", CauseValue = " ", EffectH = "H:20005", NumberRegisters = 1 });
        allEvents.Add(new EventInfo { Id = 33190080, Register = 3319, ValidRegister = 3318, Mask = 128, LastLoggedState = EventState.None, CauseH = "H:10005", CauseValue = " ", EffectH = "H:20006", NumberRegisters = 1 });
        allEvents.Add(new EventInfo { Id = 33190100, Register = 3319, ValidRegister = 3318, Mask = 256, LastLoggedState = EventState.None, CauseH = "H:10005", CauseValue = " ", EffectH = "H:20007", NumberRegisters = 1 });
        allEvents.Add(new EventInfo { Id = 33190200, Register = 3319, ValidRegister = 3318, Mask = 512, LastLoggedState = EventState.None, CauseH = "H:10004", CauseValue = " ", EffectH = "H:20008", NumberRegisters = 1 });
        allEvents.Add(new EventInfo { Id = 33191000, Register = 3319, ValidRegister = 3318, Mask = 4096, LastLoggedState = EventState.None, CauseH = "H:10006", CauseValue = " ", EffectH = "H:20009", NumberRegisters = 1 });
        // Mask 24576 covers two bits, so this event is active only when both are set and inactive
        // only when both are clear.
        allEvents.Add(new EventInfo { Id = 33196000, Register = 3319, ValidRegister = 3318, Mask = 24576, LastLoggedState = EventState.None, CauseH = "H:10006", CauseValue = " ", EffectH = "H:20010", NumberRegisters = 1 });
        allEvents.Add(new EventInfo { Id = 33210001, Register = 3321, ValidRegister = 3320, Mask = 1, LastLoggedState = EventState.None, CauseH = "H:10012", CauseValue = " ", EffectH = "H:20011", NumberRegisters = 1 });
        allEvents.Add(new EventInfo { Id = 33210002, Register = 3321, ValidRegister = 3320, Mask = 2, LastLoggedState = EventState.None, CauseH = "H:10011", CauseValue = " ", EffectH = "H:20012", NumberRegisters = 1 });
        allEvents.Add(new EventInfo { Id = 33210004, Register = 3321, ValidRegister = 3320, Mask = 4, LastLoggedState = EventState.None, CauseH = "H:10007", CauseValue = " ", EffectH = "H:20013", NumberRegisters = 1 });
        // Starts with empty cause strings, and the record builders set CauseH when they log this
        // Id; PollLog also skips its validity check.
        allEvents.Add(new EventInfo { Id = 330010001, Register = 33001, ValidRegister = 33001, Mask = 1, LastLoggedState = EventState.None, CauseH = "", CauseValue = "", EffectH = "H:20015", NumberRegisters = 1 });
        return allEvents;
    }

    #endregion
  }
}
