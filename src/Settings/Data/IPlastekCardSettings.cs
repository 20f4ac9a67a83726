/*
 * Settings contract carrying a readable, writable PlastekCard value with base settings.
 */
namespace Brarovo.CashServer.PaymentSystem.Plastek.Settings {
    using Brarovo.CashServer.Services.Data.Settings;

    public interface IPlastekCardSettings : ISettings {
        PlastekCard PlastekCard { get; set; }
    }
}
