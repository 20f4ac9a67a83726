/*
 * Popup state that builds the card model, controller and view on entry and returns the chosen card
 * as its result.
 */
using Brarovo.CashServer.PaymentSystem.Plastek.View;
using Brarovo.Front.Common.MVCFramework.Validation;
using Brarovo.Front.Controllers.Core.Interfaces;
using Brarovo.Front.Main.MVC.States;
using System;

namespace Brarovo.CashServer.PaymentSystem.Plastek.View {
  /// <summary>
  /// Стейт получения номера пластека
  /// </summary>
  internal sealed class PlastekCardViewState : PopupState<PlastekCard> {
    private readonly bool isDelivery;
    private readonly Func<PlastekCard, bool> plastekCardValidator;

    private PlastekCardViewModel model;

    public PlastekCardViewState(bool isDelivery, Func<PlastekCard, bool> plastekCardValidator) {
      this.isDelivery = isDelivery;
      this.plastekCardValidator = plastekCardValidator;
    }

    public override Brarovo.Front.Common.MVCFramework.View Enter(IPopup popup) {
      // The digit input is limited to PlastekCardNumberLength, which is 12 digits.
      model = new PlastekCardViewModel(
        ModelFactory.GetDigitStringValueInput(PlastekPluginContext.PlastekCardNumberLength), isDelivery);

      // The controller is added to the state's disposables, so its card-reader subscription ends
      // with the state.
      PlastekCardViewController controller = AddDisposable(new PlastekCardViewController(popup, model,
        plastekCardValidator, InputEvents));
      return GetView<PlastekCardView>(model).Init(controller);
    }

    protected override PlastekCard ConvertResult(object result) {
      // Any result other than OK yields null, even if a card was stored in the model.
      if (IsDialogResultOk(result)) {
        return model.Card;
      }
      return null;
    }
  }
}
