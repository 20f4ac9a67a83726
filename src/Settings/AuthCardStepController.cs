/*
 * Feeds swiped cards into the auth card step model. While the step is active, card-rolled events
 * that carry an AuthCard set Model.AuthCard, which triggers the model's permission check.
 */
using Brarovo.CashServer.Services;
using Brarovo.CashServer.Services.Data.CardParsers;
using Brarovo.Front.Controllers;
using Brarovo.Front.Controllers.Settings;
using Brarovo.Front.Controllers.Interfaces.Settings;
using Brarovo.Framework.Common.CardProcessor;

namespace Brarovo.CashServer.PaymentSystem.Plastek.Settings
{
    /// <summary>
    /// Основная формы авторизации с карты лояльности и доступом к сумам и операциям по картам
    /// </summary>
    internal sealed class AuthCardStepController :StepController<IAuthCardSettingsStepModel>, IAuthCardStepController
    {
        public AuthCardStepController(IAuthCardSettingsStepModel model)
            : base(model)
        {
        }

        public override void OnEnterStep()
        {
            base.OnEnterStep();
            // The subscription lasts only from entering the step to leaving it, so swipes at other
            // times do not change this model.
            Front.Controllers.CardProcessor.Instance.AddCardRolledHandler(OnAuthCardRolled, "auth");
        }

        public override void OnLeaveStep()
        {
            Front.Controllers.CardProcessor.Instance.RemoveCardRolledHandler(OnAuthCardRolled);
            base.OnLeaveStep();
        }

        private void OnAuthCardRolled(object sender, CardRolledEventArgs e)
        {
            // Other card types are ignored and leave the current card unchanged.
            if (e.CardInfo is AuthCard cardInfo)
            {
                Model.AuthCard = cardInfo;
            }
        }
    }
}
