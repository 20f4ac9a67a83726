/*
 * Settings contract holding a readable and writable AuthCard besides the base settings members.
 */
namespace Brarovo.CashServer.PaymentSystem.Plastek.Settings {
    using Brarovo.CashServer.Services.Data.CardParsers;
    using Brarovo.CashServer.Services.Data.Settings;

    public interface IAuthCardSettings : ISettings {
        AuthCard AuthCard { get; set; }
    }
}
