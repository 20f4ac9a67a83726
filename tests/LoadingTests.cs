/*
 * Checks that loading the plug-in into the shared host registers each of its parts with the host
 * services: the external payment type, the bonus payment action, two service-item processors, the
 * card parser, six reports and a config screen. Checks too how the card parser reads Track 2 data
 * and which tracks it turns down.
 */
using System.Linq;
using Brarovo.CashServer.PaymentSystem.Plastek.Reports;
using Brarovo.CashServer.Plastek;
using Brarovo.Data;
using Brarovo.Framework.Common.CardProcessor;
using Brarovo.Front.Controllers.Core;
using Xunit;
using static Brarovo.CashServer.PaymentSystem.Plastek.Tests.Plastek;

namespace Brarovo.CashServer.PaymentSystem.Plastek.Tests {
  public sealed class LoadingTests {
    [Fact]
    public void LoadingRegistersThePaymentTypeActionProcessorsParserReportsAndScreen() {
      // Any 12-digit number will do here, since these data objects are only used to look up their
      // processors by type.
      var card = new PlastekCard("123456789012");

      Assert.IsType<PlastekPaymentType>(NonCashPaymentType.GetExternalPaymentType(Host.PaymentSystem.Name));
      Assert.Single(Server.PaymentActions.Actions.OfType<Bonus.PlastekBonusAction>());
      Assert.IsType<PlastekActivationProcessor>(Server.PaymentActions.GetProcessor(new PlastekActivationData(card)));
      Assert.IsType<PlastekReplenishmentProcessor>(Server.PaymentActions.GetProcessor(new PlastekReplenishmentData(card)));
      Assert.Single(Server.CardParsers.Parsers.OfType<PlastekCardParser>());
      // Sorting makes the check independent of registration order; `Ids` merges mandatory and
      // factory-made reports.
      Assert.Equal(
        new[] { "PLASTEK_CARD", "PLASTEK_OPERATIONS_REPORT", "PLASTEK_OPERATIONS_SESSION_REPORT", "PLASTEK_SUMMARY_REPORT", "PLASTEK_SUMMARY_SESSION_REPORT", "PLASTEK_VERIFY_REPORT" },
        Server.Reports.Ids.OrderBy(id => id));
      Assert.IsType<PlastekVerifyReport>(Server.Reports.Get("PLASTEK_VERIFY_REPORT"));
      Assert.Equal(typeof(PlastekConfigPageState), Controller.ViewManager.PluginScreens["Plastek"]);
    }

    [Fact]
    public void ASwipedPlastekTrackGivesTheCardWithItsNumberRangeAndTrailer() {
      // Both separators are accepted; the first track is 21 characters long with trailer 1, and
      // the second is 22 characters long with trailer 12.
      foreach (var track in new[] { "123456789012=123456=1", "123456789012»123456»12" }) {
        var parsed = Server.CardParsers.Parse(new MagnetTrackData { Track2 = track });

        Assert.Equal("plastek", parsed.First);
        var card = Assert.IsType<PlastekCard>(parsed.Second);
        Assert.Equal("123456789012", card.Number);
        Assert.Equal("123456", card.Range);
        // Track length tells the two cases apart: 21 characters means trailer 1, 22 characters
        // means trailer 12.
        Assert.Equal(track.Length == 21 ? 1 : 12, card.Trailer);
        Assert.False(card.IsCardByNumber);
      }
    }

    [Fact]
    public void OtherTracksGiveNoCard() {
      var parser = new PlastekCardParser();

      // A card is refused when Track 1 is present, when Track 3 is present, when the number has 11
      // digits, or when the trailer is missing.
      Assert.Null(parser.Parse(new MagnetTrackData { Track1 = "B123", Track2 = "123456789012=123456=1" }));
      Assert.Null(parser.Parse(new MagnetTrackData { Track2 = "123456789012=123456=1", Track3 = "123" }));
      Assert.Null(parser.Parse(new MagnetTrackData { Track2 = "12345678901=123456=1" }));
      Assert.Null(parser.Parse(new MagnetTrackData { Track2 = "123456789012=123456" }));
    }
  }
}
