/*
 * Collects a card number of PlastekCardNumberLength digits. Each input change sets CardNumber
 * either to the full string or to null, and the CardNumber property callback derives IsValid from
 * it. Load and Save copy the number between the model and the settings entity.
 */
using System.Windows;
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
    internal sealed class CardNumberSettingsStepModel : SettingsStepModelBase<CardNumberSettingsStepModel, ICardNumberSettings>
    {
        public static readonly DependencyProperty CardNumberProperty = Register(m => m.CardNumber,
            CardNumberPropertyChangedCallback);

        public IDigitStringValueInputModel InputValue { get; private set; }

        public string CardNumber
        {
            get { return (string)GetValue(CardNumberProperty); }
            set { SetValue(CardNumberProperty, value); }
        }

        /// <summary>
        /// Twelve digits: the input is capped at this length, and a number counts only once it
        /// reaches it.
        /// </summary>
        private const int PlastekCardNumberLength = 12;

        public CardNumberSettingsStepModel() :
            base(PlastekLocalResources.PlastekCardNumber, PlastekLocalResources.PlastekCardNumberHint)
        {
            IsValid = false;
            InputValue = AddDisposable(ModelFactory.GetDigitStringValueInput(PlastekCardNumberLength));
            InputValue.ValueChanged += Events_CardNumberChanged;
        }

        private void Events_CardNumberChanged(object sender, System.EventArgs eventArgs)
        {
            // Partial input yields null, so 11 typed digits leave the step invalid and the twelfth
            // digit makes it valid.
            CardNumber = (InputValue.StringValue.Length == PlastekCardNumberLength) ?
                InputValue.StringValue :
                null;
        }

        private static void CardNumberPropertyChangedCallback(CardNumberSettingsStepModel model,
            DpChangedEventArgs<string> args)
        {
            // The check is at least, not exactly, so a longer number set through Load also passes.
            model.IsValid = !string.IsNullOrEmpty(model.CardNumber) &&
                            (model.CardNumber.Length >= PlastekCardNumberLength);
        }

        protected override void Load(ICardNumberSettings entity)
        {
            CardNumber = entity.CardNumber;
        }

        protected override void Save(ICardNumberSettings entity)
        {
            entity.CardNumber = CardNumber;
        }

        protected override void DisposeCore()
        {
            // Detaches the handler from the input so that a disposed model no longer reacts to its
            // changes.
            InputValue.ValueChanged -= Events_CardNumberChanged;
            base.DisposeCore();
        }
    }
}
