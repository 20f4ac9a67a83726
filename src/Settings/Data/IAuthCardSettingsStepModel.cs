/*
 * Step model contract exposing numpad visibility, a permissions flag, approval text and a
 * digit-string input.
 */
namespace Brarovo.CashServer.PaymentSystem.Plastek.Settings {
    using Brarovo.CashServer.Services.Data.CardParsers;
    using Brarovo.Front.Common.MVCFramework.ModelInterfaces.Settings;
    using Brarovo.Front.Common.MVCFramework.ModelInterfaces.ValueInput;

    public interface IAuthCardSettingsStepModel : ISettingsStepModelBase {
        /// <summary>
        /// Write-only, so callers can hand the model a card but cannot read it back here.
        /// </summary>
        AuthCard AuthCard { set; }
        bool NumpadIsVisible { get; set; }
        bool NotEnoughPermissions { get; }
        string ApproveText { get; }

        IDigitStringValueInputModel InputValue { get; }
    }
}
