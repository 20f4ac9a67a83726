/*
 * Identifies an employee by a typed PIN or a swiped card and checks whether that employee has a
 * given permission. Typing fires Events_CardNumberChanged, which matches the PIN against users
 * loaded once in the constructor and sets AuthCard. Setting AuthCard, whether from typing, from
 * Load or from the controller's card handler, runs AuthCardPropertyChangedCallback, which
 * recomputes IsValid and NotEnoughPermissions. Save writes the chosen card back to the settings
 * entity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Brarovo.CashServer.Services;
using Brarovo.CashServer.Services.Data;
using Brarovo.CashServer.Services.Data.CardParsers;
using Brarovo.CashServer.Services.Extensions;
using Brarovo.Common.Localization;
using Brarovo.Data;
using Brarovo.Front.Common.MVCFramework.ModelInterfaces.Settings;
using Brarovo.Front.Common.MVCFramework.ModelInterfaces.ValueInput;
using Brarovo.Front.Controllers.Interfaces.Settings;
using Brarovo.Front.Localization.Resources;
using Brarovo.Framework;
using Brarovo.Front.Model.Settings;

// ReSharper disable once CheckNamespace
namespace Brarovo.CashServer.PaymentSystem.Plastek.Settings
{
    /// <summary>
    /// Основная формы авторизации с карты лояльности и доступом к сумам и операциям по картам
    /// </summary>
    internal sealed class AuthCardSettingsStepModel : SettingsStepModelBase<AuthCardSettingsStepModel, IAuthCardSettings>, IAuthCardSettingsStepModel
    {
        public static readonly DependencyProperty AuthCardProperty = Register(m => m.AuthCard, AuthCardPropertyChangedCallback);

        public AuthCard AuthCard
        {
            get { return (AuthCard)GetValue(AuthCardProperty); }
            set { SetValue(AuthCardProperty, value); }
        }

        private readonly IEnumerable<IUser> users;
        private readonly Permission permission;
        /// <summary>
        /// Built once from the permission's localized name and used as the approval prompt.
        /// </summary>
        private readonly string approveText;

        public string ApproveText => approveText;

        public static readonly DependencyProperty NumpadIsVisibleProperty = Register<bool>(m => m.NumpadIsVisible);

        public bool NumpadIsVisible
        {
            get { return (bool) GetValue(NumpadIsVisibleProperty); }
            set { SetValue(NumpadIsVisibleProperty, value); }
        }

        /// <summary>
        /// Read-only outside the class; only the AuthCard callback sets it, through this key.
        /// </summary>
        private static readonly DependencyPropertyKey NotEnoughPermissionsPropertyKey =
            RegisterReadOnly((
                AuthCardSettingsStepModel m) => m.NotEnoughPermissions, false);

        public static readonly DependencyProperty NotEnoughPermissionsProperty = NotEnoughPermissionsPropertyKey.DependencyProperty;

        public bool NotEnoughPermissions
        {
            get { return (bool)GetValue(NotEnoughPermissionsProperty); }
            private set { SetValue(NotEnoughPermissionsPropertyKey, value); }
        }

        public IDigitStringValueInputModel InputValue { get; private set; }

        public AuthCardSettingsStepModel(Permission permission)
            : base(CommonUILocalResources.EmployeeCard, CommonUILocalResources.EmployeeCardHint)
        {
            IsValid = false;
            this.permission = permission;
            approveText = string.Format(CommonUILocalResources.AprovePermissionPattern, permission.GetLocalName());
            // The input is registered with AddDisposable so it is tied to the model's lifetime;
            // DisposeCore detaches the handler.
            InputValue = AddDisposable(ModelFactory.GetDigitStringValueInput(8, true));
            InputValue.ValueChanged += Events_CardNumberChanged;
            // Users are read only once, here, so the PIN lookup sees only the users that existed
            // when the step was created.
            users = Services.ServerEntities.GetAllNotDeleted<IUser>();
        }

        private static void AuthCardPropertyChangedCallback(AuthCardSettingsStepModel model, DpChangedEventArgs<AuthCard> args)
        {
            // IsValid and NotEnoughPermissions never hold at the same time, and both are false
            // while no card is set. For example, a card whose user lacks the permission gives
            // IsValid false and NotEnoughPermissions true.
            model.IsValid = model.AuthCard != null &&
                            model.AuthCard.User.Allowed(model.permission);
            model.NotEnoughPermissions = model.AuthCard != null &&
                                         !model.AuthCard.User.Allowed(model.permission);
        }

        protected override void Load(IAuthCardSettings entity)
        {
            AuthCard = entity.AuthCard;
        }

        protected override void Save(IAuthCardSettings entity)
        {
            entity.AuthCard = AuthCard;
        }

        private void Events_CardNumberChanged(object sender, EventArgs e)
        {
            var pin = InputValue.StringValue;
            // Clearing the input clears the card, which makes the step invalid again.
            if (string.IsNullOrEmpty(pin))
            {
                AuthCard = null;
                return;
            }
            // Users marked OnlyForPlugins never match. If several users share the same PIN, the
            // first one in the loaded sequence wins.
            var user = users.FirstOrDefault(u => !u.OnlyForPlugins && u.Pin == pin);

            // Проверить наличие прав только тогда, когда определился пользователь, иначе индикация будет мерцать
            AuthCard = user != null ? new AuthCard(user) : null;
        }

        protected override void DisposeCore()
        {
            InputValue.ValueChanged -= Events_CardNumberChanged;
            base.DisposeCore();
        }
    }
}
