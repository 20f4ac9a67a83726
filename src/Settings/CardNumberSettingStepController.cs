using Brarovo.Front.Controllers.Settings;

namespace Brarovo.CashServer.PaymentSystem.Plastek.Settings
{
    /// <summary>
    /// Основная формы авторизации с карты лояльности и доступом к сумам и операциям по картам
    /// </summary>
    internal sealed class CardNumberSettingStepController : StepController<CardNumberSettingsStepModel>
    {
        /// <summary>
        /// This class adds no behaviour and relies entirely on the base StepController with its
        /// model.
        /// </summary>
        public CardNumberSettingStepController(CardNumberSettingsStepModel model) :
            base(model)
        {
        }
    }
}
