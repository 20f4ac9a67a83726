/*
 * Collects an operation number as a whole number from a numeric input. Each change copies the
 * value into OperationNumber and marks the step valid once it reaches MinOperationNumber. Load and
 * Save copy the number between the model and the settings entity.
 */
using Brarovo.Front.Common.MVCFramework.ModelInterfaces.Settings;
using Brarovo.Front.Common.MVCFramework.ModelInterfaces.ValueInput;
using Brarovo.Front.Localization.Resources;
using Brarovo.Framework;
using Brarovo.Front.Model.Settings;

// ReSharper disable once CheckNamespace
namespace Brarovo.CashServer.PaymentSystem.Plastek.Settings
{
    /// <summary>
    /// Основная формы авторизации с карты лояльности и доступом к сумам и операциям по картам
    /// </summary>
    internal sealed class OperationNumberSettingsStepModel : SettingsStepModelBase<OperationNumberSettingsStepModel, IOperationNumberSettings>
    {
        /// <summary>
        /// Valid numbers run from 100000 to 999999999, which is six to nine digits.
        /// </summary>
        private const int MinOperationNumber = 100000;
        private const int MaxOperationNumber = 999999999;

        public INumberValueInputModel InputValue { get; private set; }

        public int OperationNumber { get; private set; }

        public OperationNumberSettingsStepModel() :
            base(PlastekLocalResources.OperationNumber, PlastekLocalResources.OperationNumberHint)
        {
            IsValid = false;
            // Zero decimal places keeps the input integral, and the upper bound is below
            // int.MaxValue, so the int cast in the handler cannot overflow.
            InputValue = AddDisposable(ModelFactory.GetNumberValueInput(decimalPlaces: 0, maxValue: MaxOperationNumber));
            InputValue.ValueChanged += Events_OperationNumberChanged;
        }

        private void Events_OperationNumberChanged(object sender, System.EventArgs eventArgs)
        {
            OperationNumber = (int)InputValue.DecimalValue;
            // For example, 99999 leaves the step invalid and 100000 makes it valid.
            IsValid = OperationNumber >= MinOperationNumber;
        }

        protected override void Load(IOperationNumberSettings entity)
        {
            OperationNumber = entity.OperationNumber;
        }

        protected override void Save(IOperationNumberSettings entity)
        {
            entity.OperationNumber = OperationNumber;
        }

        protected override void DisposeCore()
        {
            InputValue.ValueChanged -= Events_OperationNumberChanged;
            base.DisposeCore();
        }
    }
}
