/*
 * Collects a payment amount from a money numpad. The amount is accepted only when it is positive
 * and, if a sale price was given, a whole multiple of that price. Each numpad change copies the
 * value into Amount and recomputes IsValid; Load and Save copy Amount between the model and the
 * settings entity.
 */
using Brarovo.Framework;
using Brarovo.Front.Common.MVCFramework.ModelInterfaces.Settings;
using Brarovo.Front.Common.MVCFramework.ModelInterfaces.ValueInput;
using Brarovo.Front.Localization.Resources;
using System;
using Brarovo.Front.Model.Settings;

// ReSharper disable once CheckNamespace
namespace Brarovo.CashServer.PaymentSystem.Plastek.Settings
{
    /// <summary>
    /// Основная формы авторизации с карты лояльности и доступом к сумам и операциям по картам
    /// </summary>
    internal sealed class MoneySettingsStepModel : SettingsStepModelBase<MoneySettingsStepModel, IMoneySettings>
    {
        public decimal Amount { get; set; }

        private readonly decimal plastekMultiplicity;

        private readonly IMoneyValueInputModel sumNumpadState;

        public IMoneyValueInputModel SumNumpadState
        {
            get { return sumNumpadState; }
        }

        public MoneySettingsStepModel(decimal salePrice) :
            base(PlastekLocalResources.Sum, PlastekLocalResources.SumHint)
        {
            IsValid = false;
            this.plastekMultiplicity = salePrice;
            // Numpad input is capped at 100000000.
            sumNumpadState = AddDisposable(ModelFactory.GetMoneyValueInput(maxValue: 100000000));
            sumNumpadState.ValueChanged += SumNumpadState_ValueChanged;
        }

        private void SumNumpadState_ValueChanged(object sender, EventArgs e)
        {
            Amount = SumNumpadState.DecimalValue;
            // A sale price of zero turns off the multiple check. With a price of 50, an amount of
            // 150 passes, while 120 fails because 120 % 50 is 20.
            IsValid = Amount > 0 && (plastekMultiplicity == 0 || Amount % plastekMultiplicity == 0);
        }

        protected override void Load(IMoneySettings entity)
        {
            Amount = entity.Amount;
        }

        protected override void Save(IMoneySettings entity)
        {
            entity.Amount = Amount;
        }

        protected override void DisposeCore()
        {
            sumNumpadState.ValueChanged -= SumNumpadState_ValueChanged;
            base.DisposeCore();
        }
    }
}
