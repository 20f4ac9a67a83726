using System;
using Brarovo.Front.Controllers.Core;

namespace Brarovo.CashServer.PaymentSystem.Plastek.Example {
  /// <summary>The start: the host's actions are read from standard input, one a line.</summary>
  internal static class Program {
    private static int Main() {
      using (var host = Host.Create()) {
        host.LoadPlugin();
        foreach (var registration in host.Registrations()) {
          Console.WriteLine(registration);
        }
        // The cashier answers the questions on the next input line (y for yes).
        Controller.ViewManager.MessageBox.Answer = text => (Console.ReadLine() ?? string.Empty).Trim().StartsWith("y", StringComparison.OrdinalIgnoreCase);
        string line;
        while ((line = Console.ReadLine()) != null) {
          try {
            if (!host.Run(line)) {
              break;
            }
          } catch (Exception e) {
            Console.WriteLine("[host] error: " + e.Message);
          }
        }
      }
      return 0;
    }
  }
}
