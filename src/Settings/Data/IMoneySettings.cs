/*
 * Settings contract carrying a readable, writable decimal amount of money.
 */
namespace Brarovo.CashServer.PaymentSystem.Plastek.Settings {
    using Brarovo.CashServer.Services.Data.Settings;

    public interface IMoneySettings : ISettings {
        decimal Amount { get; set; }
    }
}
