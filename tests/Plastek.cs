/*
 * Shared helpers for the Plastek tests, built on one static host that the example creates with the
 * plug-in loaded. `Capture` swaps the process-wide `Console.Out`, and every test shares the host,
 * its services and the card-number counter. That is why the assembly turns off parallel test runs.
 * Other helpers set the shift state, issue cards at `PlastekProcessing` and build orders and
 * swiped tracks.
 */
using System;
using System.IO;
using System.Linq;
using Brarovo.CashServer.PaymentSystem.Plastek.Example;
using Brarovo.CashServer.Services;
using Brarovo.CashServer.Services.Data.Orders;
using Brarovo.Common.Plastek;
using Brarovo.Framework.Common.CardProcessor;
using Brarovo.Front.Controllers.Core;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Brarovo.CashServer.PaymentSystem.Plastek.Tests {
  /// <summary>One host for all tests, as the example builds it, with the plug-in loaded.</summary>
  internal static class Plastek {
    /// <summary>
    /// Pre-incremented by `NewCardNumber`, so the first card is 300000000001, which has the 12
    /// digits that the parser needs.
    /// </summary>
    private static long lastCardNumber = 300000000000;

    /// <summary>
    /// Created once, on first use of this class, so the plug-in loads only once for every test
    /// class.
    /// </summary>
    public static readonly Host Host = CreateHost();

    public static ServiceFactory Server => ServiceFactory.Instance;

    private static Host CreateHost() {
      var host = Host.Create();
      host.LoadPlugin();
      return host;
    }

    /// <summary>What the printer and the message boxes write while the action runs.</summary>
    public static string Capture(Action action) {
      var writer = new StringWriter();
      var output = Console.Out;
      Console.SetOut(writer);
      // The `finally` block puts the console back even when the action throws; in that case the
      // exception propagates and no text is returned.
      try {
        action();
      } finally {
        Console.SetOut(output);
      }
      return writer.ToString();
    }

    /// <summary>
    /// Splitting on n occurrences gives n + 1 pieces; for example, "aXbX" split on "X" gives "a",
    /// "b" and "", so the count is 2.
    /// </summary>
    public static int Count(string text, string part) { return text.Split(new[] { part }, StringSplitOptions.None).Length - 1; }

    /// <summary>
    /// The same answer is given to every message, and it stays in effect for later tests until it
    /// is set again.
    /// </summary>
    public static void Answer(bool answer) { Controller.ViewManager.MessageBox.Answer = text => answer; }

    public static void ShiftOpen() {
      // Runs the host command only when the state differs, so the call can be repeated; its output
      // is discarded.
      if (!Server.CafeSessions.IsCafeSessionOpen(Host.CashRegister)) {
        Capture(() => Host.Run("shift open"));
      }
    }

    public static void ShiftClosed() {
      if (Server.CafeSessions.IsCafeSessionOpen(Host.CashRegister)) {
        Capture(() => Host.Run("shift close"));
      }
    }

    public static string NewCardNumber() { return (++lastCardNumber).ToString(); }

    /// <summary>A card issued active at processing.</summary>
    public static string Issue(decimal balance) {
      var number = NewCardNumber();
      PlastekProcessing.Instance.IssueCard(number, balance);
      return number;
    }

    /// <summary>
    /// The balance goes through `GetCardInfo`, so each call reads the card's current state.
    /// </summary>
    public static decimal Balance(string number) { return (decimal)PlastekProcessing.Instance.GetCardInfo(number).Balance; }

    /// <summary>
    /// Fixed range 123456 and trailer 1; a 12-digit number gives the 21-character track that the
    /// parser accepts.
    /// </summary>
    public static MagnetTrackData Track(string number) { return new MagnetTrackData { Track2 = number + "=123456=1" }; }

    /// <summary>The card as the parser reads it from a swiped track.</summary>
    public static PlastekCard Swiped(string number) { return (PlastekCard)new PlastekCardParser().Parse(Track(number)); }

    public static Order NewOrder(decimal sum) {
      // Editing ends right away, so a later swipe doesn't reach this order.
      var order = Host.CashPage.StartOrder(Host.Goods, sum);
      Host.CashPage.EndEditing();
      return order;
    }

    public static PlastekCardTransaction[] Transactions(string number) {
      // Reads the transactions recorded in the host's front entity registry and keeps only those
      // of the given card.
      return Server.FrontEntities.GetAll<PlastekCardTransaction>().Where(t => t.Card.Number == number).ToArray();
    }
  }
}
