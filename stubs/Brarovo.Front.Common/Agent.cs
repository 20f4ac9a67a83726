// Stands in for the host's agent ("automation module"), which executes device tasks, and for its printer.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using Brarovo.Common.Plastek;
using Brarovo.Data;
using Brarovo.Front.Api.Data.Common;

namespace Brarovo.CashServer.Agent {
  /// <summary>The agent: it hands each Plastek task to its Plastek device.</summary>
  public sealed class AgentWrapper {
    public static readonly AgentWrapper Instance = new AgentWrapper();

    private readonly Dictionary<Guid, PlastekSettings> devices = new Dictionary<Guid, PlastekSettings>();

    public void AddDevice(Guid id, PlastekSettings settings) { devices[id] = settings; }

    public AgentDevicesList GetDevicesList() {
      var list = new AgentDevicesList();
      list.AgentDevices.AddRange(devices.Select(d => new AgentDeviceInfo { Id = d.Key, Settings = d.Value }));
      return list;
    }

    public AgentPostResult ExecuteTask(PlastekTask task) {
      PlastekSettings settings;
      if (!devices.TryGetValue(task.DeviceId, out settings)) {
        return new AgentErrorResult { Success = false, Message = "The device is not connected to the agent", Details = "device " + task.DeviceId };
      }
      return new PlastekDriver(settings).Execute(task);
    }
  }
}

namespace Brarovo.Front.Api.Data.Common {
  /// <summary>The agent's Plastek device: it sends the tasks to Plastek processing.</summary>
  public sealed class PlastekDriver {
    private readonly PlastekSettings settings;

    public PlastekDriver(PlastekSettings settings) { this.settings = settings; }

    public AgentPostResult Execute(PlastekTask task) { return PlastekProcessing.Instance.Execute(task, settings); }
  }
}

namespace Brarovo.CashServer.Agent.Print {
  /// <summary>The printer: it renders cheque markup as plain text lines on standard output.</summary>
  public static class PrintManager {
    private const int Width = 42;

    public static Task PrintReceiptChequeForDefaultCashRegister(XElement markup) {
      Print(markup);
      return Task.FromResult(true);
    }

    public static void Print(XElement markup) {
      foreach (var line in Render(markup)) {
        Console.WriteLine(line);
      }
    }

    public static IEnumerable<string> Render(XElement markup) {
      var lines = new List<string>();
      foreach (var node in markup.Nodes()) {
        RenderNode(node, lines);
      }
      return lines;
    }

    private static void RenderNode(XNode node, List<string> lines) {
      var text = node as XText;
      if (text != null) {
        lines.Add(text.Value);
        return;
      }
      var element = (XElement)node;
      switch (element.Name.LocalName) {
        case "np":
          lines.Add(string.Empty);
          break;
        case "line":
          lines.Add(new string('-', Width));
          break;
        case "center":
          lines.AddRange(Lines(element).Select(Center));
          break;
        case "pair":
          var left = element.Element("left").Value;
          var right = element.Element("right").Value;
          lines.Add(left + new string(' ', Math.Max(1, Width - left.Length - right.Length)) + right);
          break;
        case "fill":
          var symbol = element.Attribute("symbol").Value;
          lines.AddRange(Lines(element).Select(l => Fill(l, symbol[0])));
          break;
        case "split":
          lines.AddRange(element.Value.Split('\n'));
          break;
        case "left":
          lines.Add(element.Value);
          break;
        default:
          foreach (var child in element.Nodes()) {
            RenderNode(child, lines);
          }
          break;
      }
    }

    private static IEnumerable<string> Lines(XElement element) {
      var lines = new List<string>();
      foreach (var child in element.Nodes()) {
        RenderNode(child, lines);
      }
      return lines;
    }

    private static string Center(string text) { return new string(' ', Math.Max(0, (Width - text.Length) / 2)) + text; }

    private static string Fill(string text, char symbol) {
      var side = Math.Max(0, (Width - text.Length - 2) / 2);
      return new string(symbol, side) + " " + text.Trim() + " " + new string(symbol, side);
    }
  }
}

namespace Brarovo.Front.Common.Core {
  public static class PrinterHelper {
    /// <summary>Reports a failed print to the cashier.</summary>
    public static void ContinueWithStandardPrintContinuation(Task printTask) {
      printTask.ContinueWith(t => Console.WriteLine("[Error] Printing failed: " + t.Exception.GetBaseException().Message),
        TaskContinuationOptions.OnlyOnFaulted | TaskContinuationOptions.ExecuteSynchronously);
    }
  }
}
