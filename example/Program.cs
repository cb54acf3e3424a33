/*
 * Runs the plug-in the way its host would: it creates the device through the factory, takes one
 * tag's processor and initializes the log once. It then polls the log after each line of standard
 * input and prints every record tab-separated. The points dictionary is shared with the
 * connection, so values set by a line are what the next poll reads. The loop ends at end of input
 * or at the first status that is not Okay.
 */
namespace SE.DataAcquisition.DeviceDrivers.Acti9Active.Example
{
  using System;
  using System.Collections.Generic;
  using SE.DataAcquisition.Udf.Plugins;

  /// <summary>
  /// Does the host's part: loads the plug-in, gets the tag processor of a tag and polls it
  /// once a line of standard input, each line setting points as name=value pairs.
  /// </summary>
  internal static class Program
  {
    private static int Main(string[] args)
    {
      if (args.Length < 1)
      {
        Console.Error.WriteLine("usage: dotnet run --project example -- STORAGE_FILE [TAG]");
        return 2;
      }

      // With no tag argument, "Event Log" is used.
      string tag = args.Length > 1 ? args[1] : "Event Log";
      Device device = new FactoryActi9Active().CreateDevice(1);
      TagProcessor processor = device.GetTagProcessor(tag);
      if (processor == null)
      {
        Console.Error.WriteLine("no tag processor for tag \"{0}\"", tag);
        return 1;
      }

      Dictionary<string, string> points = new Dictionary<string, string>();
      DeviceConnection connection = new DeviceConnection(device, points, args[0]);
      ResultFromPlugin result = processor.InitializeLogConfiguration(connection);
      string line;
      while (result.Status == CompletionStatus.Okay && (line = Console.ReadLine()) != null)
      {
        // A null separator array splits on whitespace, so "3298=3 3299=0" gives two pairs.
        foreach (string pair in line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries))
        {
          int equals = pair.IndexOf('=');
          // This rejects a pair with no '=' (-1) or an empty name (0); "a=" still sets a to an
          // empty value.
          if (equals < 1)
          {
            Console.Error.WriteLine("expected name=value, not \"{0}\"", pair);
            return 1;
          }

          points[pair.Substring(0, equals)] = pair.Substring(equals + 1);
        }

        // Each poll gets a fresh batch first, as the host does.
        device.InitializeBatch();
        result = processor.PollLog(connection, 100, true);
        ResultFromPluginLogPoll poll = result as ResultFromPluginLogPoll;
        // A result that is not a log poll yields no records, and the loop condition then checks
        // its status.
        foreach (LogRecordEvent record in poll != null ? poll.Records : new LogRecord[0])
        {
          Console.WriteLine(string.Join(
            "\t",
            record.Timestamp.Time.ToString("o"),
            record.EventId,
            record.State,
            record.DeviceOutputMask,
            record.CauseH,
            record.CauseValue,
            record.EffectH,
            record.EffectValue));
        }
      }

      if (result.Status != CompletionStatus.Okay)
      {
        Console.Error.WriteLine("status: {0}", result.Status);
        return 1;
      }

      return 0;
    }
  }
}
