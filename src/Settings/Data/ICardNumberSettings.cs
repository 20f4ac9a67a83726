/*
 * Settings contract carrying a card number as a readable, writable string.
 */
namespace Brarovo.CashServer.PaymentSystem.Plastek.Settings {
    using Brarovo.CashServer.Services.Data.Settings;

    public interface ICardNumberSettings : ISettings {
        string CardNumber { get; set; }
    }
}
