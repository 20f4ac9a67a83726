/*
 * Holds the Plastek card popup's data: the typed digit input, the chosen card and whether numpad
 * entry is allowed.
 */
using Brarovo.CashServer.Services;
using Brarovo.CashServer.Services.Extensions;
using Brarovo.Data;
using Brarovo.Front.Common.MVCFramework.ModelInterfaces.ValueInput;

namespace Brarovo.CashServer.PaymentSystem.Plastek.View {
  public sealed class PlastekCardViewModel {
    public PlastekCardViewModel(IDigitStringValueInputModel inputValue, bool isPaymentForDeliveryOrder) {
      InputValue = inputValue;
      IsNumpadEnabled = GetNumpadEnabled(isPaymentForDeliveryOrder);
    }

    /// <summary>
    /// Numpad entry needs both a delivery-order payment and an active user with the card-number
    /// deposit permission. With no active session the null-conditional result is not true, so entry
    /// is disabled.
    /// </summary>
    private static bool GetNumpadEnabled(bool isPaymentForDeliveryOrder) {
      return isPaymentForDeliveryOrder
        && ServiceFactory.Instance.Users.ActiveSession?.User.Allowed(
          Permission.CAN_DEPOSIT_PAYMENT_BY_CARD_NUMBER) == true;
    }

    public PlastekCard Card { get; set; }

    public IDigitStringValueInputModel InputValue { get; private set; }

    public bool IsNumpadEnabled { get; private set; }
  }
}
