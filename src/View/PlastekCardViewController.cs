/*
 * Drives the Plastek card popup. A card comes either from a card-reader event or from typed digits
 * and is stored in the model. The popup then closes with OK once the optional validator accepts
 * the card.
 */
using System;
using Brarovo.Front.Common.MessageBox;
using Brarovo.Front.Common.MVCFramework;
using Brarovo.Front.Controllers.Core;
using Brarovo.Front.Controllers.Core.Interfaces;
using Brarovo.Framework.Common.CardProcessor;

namespace Brarovo.CashServer.PaymentSystem.Plastek.View {
  public sealed class PlastekCardViewController : PopupController {
    private readonly PlastekCardViewModel model;
    private readonly Func<PlastekCard, bool> validatePlastekCard;

    /// <summary>
    /// The validator may be null, in which case any card is accepted; the model and input events
    /// may not be null.
    /// </summary>
    public PlastekCardViewController(IPopup control, PlastekCardViewModel model,
      Func<PlastekCard, bool> validatePlastekCard, IInputObservable inputEvents) : base(control) {
      if (model == null) {
        throw new ArgumentNullException(nameof(model));
      }
      if (inputEvents == null) {
        throw new ArgumentNullException(nameof(inputEvents));
      }
      this.model = model;
      this.validatePlastekCard = validatePlastekCard;

      // The card-reader subscription is added to the controller's disposables, so it ends when the
      // controller is disposed.
      AddDisposable(inputEvents.SubscribeToCardRolled(OnCardRolledEvent, "plastek"));
    }
    
    private void OnCardRolledEvent(object sender, CardRolledEventArgs e) {
      // The card info is cast directly, so card info of another type throws InvalidCastException.
      model.Card = (PlastekCard)e.CardInfo;
      CheckCardIfNeedAndCloseIfValid();
    }
    
    public void SetCardAndCloseIfValid() {
      model.Card = new PlastekCard(model.InputValue.StringValue);
      CheckCardIfNeedAndCloseIfValid();
    }

    private void CheckCardIfNeedAndCloseIfValid() {
      // A rejected card stays in the model, and the popup remains open for another try.
      if (validatePlastekCard == null || validatePlastekCard(model.Card)) {
        ClosePopup(DialogResult.Ok);
      }
    }
  }
}
