/*
 * Controller for the card settings step. While the step is shown, it listens for cards read by the
 * card processor under the "plastek" key and puts each read PlastekCard into the model.
 */
using Brarovo.Common;
using Brarovo.Framework.Common.CardProcessor;
using Brarovo.Front.Controllers;
using Brarovo.Front.Controllers.Settings;
using Brarovo.Front.Localization.Resources;

namespace Brarovo.CashServer.PaymentSystem.Plastek.Settings
{
    /// <summary>
    /// Контроллер шага настройки карты Plastek.
    /// </summary>
    internal sealed class PlastekCardStepController : StepController<PlastekCardSettingStepModel>
    {
        public PlastekCardStepController(PlastekCardSettingStepModel model) : base(model) { }

        public override void OnEnterStep()
        {
            base.OnEnterStep();

            CardProcessor.Instance.AddCardRolledHandler(OnPlastekCardRolled, "plastek");
        }

        /// <summary>
        /// Removes the handler before the base leave logic, so cards read after leaving no longer
        /// change this model.
        /// </summary>
        public override void OnLeaveStep()
        {
            CardProcessor.Instance.RemoveCardRolledHandler(OnPlastekCardRolled);

            base.OnLeaveStep();
        }

        private void OnPlastekCardRolled(object sender, CardRolledEventArgs e)
        {
            // The typed digits are cleared for every read card. A card of another type leaves the
            // previous PlastekCard in place.
            Model.InputValue.Reset();
            if (e.CardInfo is PlastekCard)
            {
                Model.PlastekCard = (PlastekCard)e.CardInfo;
            }
        }
    }
}
