/*
 * Settings contract carrying a readable, writable integer operation number.
 */
namespace Brarovo.CashServer.PaymentSystem.Plastek.Settings {
    using Brarovo.CashServer.Services.Data.Settings;

    public interface IOperationNumberSettings : ISettings {
        int OperationNumber { get; set; }
    }
}
