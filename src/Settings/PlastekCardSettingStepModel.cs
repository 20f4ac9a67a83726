/*
 * Settings step where the operator enters a 12-digit card number. The digit input raises
 * ValueChanged, which builds a PlastekCard only at full length. Setting the PlastekCard property
 * in turn updates IsValid through the property callback. Load and Save copy the card between this
 * property and the settings entity.
 */
using System;
using System.Windows;

using Brarovo.Framework;
using Brarovo.Front.Common.MVCFramework;
using Brarovo.Front.Common.MVCFramework.ModelInterfaces.ValueInput;
using Brarovo.Front.Model;
using Brarovo.Front.Model.Settings;
using Brarovo.Front.Localization.Resources;

namespace Brarovo.CashServer.PaymentSystem.Plastek.Settings
{
    /// <summary>
    /// Модель шага настроек карты Plastek.
    /// </summary>
    internal sealed class PlastekCardSettingStepModel : SettingsStepModelBase<PlastekCardSettingStepModel, IPlastekCardSettings>
    {
        /// <summary>
        /// The number of digits the input accepts and the exact length needed to form a card, so
        /// entering 11 digits leaves the card null.
        /// </summary>
        private const int PlastekCardNumberLength = 12;

        public static readonly DependencyProperty PlastekCardProperty = Register(m => m.PlastekCard, PlastekCardPropertyChangedCallback);

        public IDigitStringValueInputModel InputValue { get; private set; }

        public PlastekCard PlastekCard
        {
            get { return (PlastekCard)GetValue(PlastekCardProperty); }
            set { SetValue(PlastekCardProperty, value); }
        }

        public PlastekCardSettingStepModel()
            : base(PlastekLocalResources.PlastekCard, PlastekLocalResources.PlastekCardHint)
        {
            // The step starts invalid, and only a non-null card turns IsValid true through the
            // callback.
            IsValid = false;
            InputValue = AddDisposable(ModelFactory.GetDigitStringValueInput(PlastekCardNumberLength, true));
            InputValue.ValueChanged += Events_CardNumberChanged;
        }

        private void Events_CardNumberChanged(object sender, EventArgs eventArgs)
        {
            // Any other length, whether shorter or cleared, sets the card to null, which the
            // callback turns into IsValid false.
            PlastekCard = InputValue.StringValue.Length == PlastekCardNumberLength ? new PlastekCard(InputValue.StringValue) : null;
        }

        private static void PlastekCardPropertyChangedCallback(PlastekCardSettingStepModel model, DpChangedEventArgs<PlastekCard> args)
        {
            model.IsValid = model.PlastekCard != null;
        }

        protected override void Load(IPlastekCardSettings entity)
        {
            PlastekCard = entity.PlastekCard;
        }

        protected override void Save(IPlastekCardSettings entity)
        {
            entity.PlastekCard = PlastekCard;
        }

        protected override void DisposeCore()
        {
            // Unsubscribes from the input before base disposal so the handler no longer runs
            // against this model.
            InputValue.ValueChanged -= Events_CardNumberChanged;

            base.DisposeCore();
        }
    }
}
