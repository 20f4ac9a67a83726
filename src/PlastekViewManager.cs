/*
 * Static helpers behind the Plastek dialogs: multi-step settings wizards for card operations and
 * reports, progress-bar wrappers and a card popup. Each wizard builds a list of step states, each
 * pairing a model, a controller and a view. It passes them, with a new or supplied
 * PlastekReportSettings, to ShowSettings. It returns the settings, or null when ShowSettings
 * returns false. Every wizard includes an authorization step for PAYMENT_SYSTEM_ADMINISTRATION.
 * All UI calls go through Controller.ViewManager cast to the concrete ViewManager.
 */
using System;
using System.Collections.Generic;
using Brarovo.CashServer.Services.Data.Settings;
using Brarovo.CashServer.PaymentSystem.Plastek.Settings;
using Brarovo.CashServer.PaymentSystem.Plastek.View;
using Brarovo.Framework.Common;
using Brarovo.Front.Controllers;
using Brarovo.Front.Common.MVCFramework;
using Brarovo.Front.Common.MVCFramework.ModelInterfaces.Settings;
using Brarovo.Front.Main;
using Brarovo.Front.Main.MVC;
using Brarovo.Front.Main.MVC.States;
using Brarovo.Front.Main.Settings;
using Brarovo.Front.Localization.Resources;
using Brarovo.Front.Controllers.Core;
using Brarovo.Data;


namespace Brarovo.CashServer.PaymentSystem.Plastek {
    internal static class PlastekViewManager {
        private static ViewManager ViewManager {
            // The cast throws InvalidCastException if Controller.ViewManager is some other
            // implementation.
            get { return (ViewManager)Controller.ViewManager; }
        }

        public static bool ShowWarningOnConfirm() {
            return ViewManager.MessageBox.ShowYesNo(PlastekLocalResources.WarningOnConfirm, CommonUILocalResources.Warning);
        }

        public static PlastekReportSettings ShowActivationSettings() {
            return ShowPlastekCardAndPermissionRequestSettings(PlastekLocalResources.Activation);
        }

        /// <summary>
        /// Shared by activation, card info and unblock: a card step followed by an authorization
        /// step, under the given title.
        /// </summary>
        private static PlastekReportSettings ShowPlastekCardAndPermissionRequestSettings(string title) {
            var settings = new PlastekReportSettings();
            List<ISettingsStepState> steps = new List<ISettingsStepState>
            {
                GetPlastekCardSettingsStep(),
                GetAuthSettingsStep(Permission.PAYMENT_SYSTEM_ADMINISTRATION)
            };

            // A false result means the wizard was not completed. Callers get null and must not use
            // partially filled settings.
            if (!ViewManager.ShowSettings(steps, settings, title, true)) {
                return null;
            }
            return settings;
        }

        /// <summary>
        /// salePrice seeds the money step, so the entered amount can default to the product price.
        /// </summary>
        public static PlastekReportSettings ShowReplenishmentSettings(decimal salePrice) {
            var settings = new PlastekReportSettings();
            List<ISettingsStepState> steps = new List<ISettingsStepState>
            {
                GetPlastekCardSettingsStep(),
                GetMoneySettingsStep(salePrice),
                GetAuthSettingsStep(Permission.PAYMENT_SYSTEM_ADMINISTRATION)
            };

            if (!ViewManager.ShowSettings(steps, settings, PlastekLocalResources.Replanishment, true)) {
                return null;
            }
            return settings;
        }

        public static PlastekReportSettings ShowCardInfoSettings() {
            return ShowPlastekCardAndPermissionRequestSettings(PlastekLocalResources.CardInfo);
        }

        /// <summary>
        /// Voiding an operation asks for the card, then the operation number on a numpad, then
        /// authorization.
        /// </summary>
        public static PlastekReportSettings ShowCancelLastOperationSettings() {
            var settings = new PlastekReportSettings();
            List<ISettingsStepState> steps = new List<ISettingsStepState>
            {
                GetPlastekCardSettingsStep(),
                GetOperationNumberSettingsStep(),
                GetAuthSettingsStep(Permission.PAYMENT_SYSTEM_ADMINISTRATION)
            };

            if (!ViewManager.ShowSettings(steps, settings, PlastekLocalResources.VoidTransaction, true)) {
                return null;
            }
            return settings;
        }

        /// <summary>
        /// Blocking takes a typed card number through a numpad step instead of the card step.
        /// </summary>
        public static PlastekReportSettings ShowLockSettings() {
            var settings = new PlastekReportSettings();
            List<ISettingsStepState> steps = new List<ISettingsStepState>
            {
                GetCardNumberSettingsStep(),
                GetAuthSettingsStep(Permission.PAYMENT_SYSTEM_ADMINISTRATION)
            };

            if (!ViewManager.ShowSettings(steps, settings, PlastekLocalResources.BlockCard, true)) {
                return null;
            }
            return settings;
        }

        public static PlastekReportSettings ShowUnblockSettings() {
            return ShowPlastekCardAndPermissionRequestSettings(PlastekLocalResources.UnblockCard);
        }

        /// <summary>
        /// Card replacement asks for the current card through the card step and the new number
        /// through a numpad step.
        /// </summary>
        public static PlastekReportSettings ShowReplaceCardSettings() {
            var settings = new PlastekReportSettings();
            List<ISettingsStepState> steps = new List<ISettingsStepState>
            {
                GetPlastekCardSettingsStep(),
                GetCardNumberSettingsStep(),
                GetAuthSettingsStep(Permission.PAYMENT_SYSTEM_ADMINISTRATION)
            };

            if (!ViewManager.ShowSettings(steps, settings, PlastekLocalResources.ChangeCard, true)) {
                return null;
            }
            return settings;
        }

        public static PlastekReportSettings ShowPlastekReportConfigWithCard(PlastekReportSettings settings, string reportName) {
            return ShowPlastekReportConfig(settings, true, reportName);
        }

        public static PlastekReportSettings ShowPlastekReportConfigWithoutCard(PlastekReportSettings settings, string reportName) {
            return ShowPlastekReportConfig(settings, false, reportName);
        }

        /// <summary>
        /// Unlike the other wizards, the caller supplies the settings object, which is filled in
        /// place and returned on success. The card step, when needed, is appended after the
        /// authorization step.
        /// </summary>
        private static PlastekReportSettings ShowPlastekReportConfig(PlastekReportSettings settings, bool needPlastekCard, string reportName) {
            List<ISettingsStepState> steps = new List<ISettingsStepState>
            {
                ViewManager.GetTimeIntervalStep(true),
                GetAuthSettingsStep(Permission.PAYMENT_SYSTEM_ADMINISTRATION)
            };
            if (needPlastekCard) {
                steps.Add(GetPlastekCardSettingsStep());
            }
            if (!ViewManager.ShowSettings(steps, settings, reportName, true)) {
                return null;
            }
            return settings;
        }


        /// <summary>
        /// The same model serves as the controller's target and the view's DataContext, so input
        /// bound in the view and the controller's logic act on one object.
        /// </summary>
        private static ISettingsStepState GetPlastekCardSettingsStep() {
            var step = new PlastekCardSettingStepModel();

            var stepController = new PlastekCardStepController(step);
            var stepView = new PlastekCardSettingsStepView {
                DataContext = step
            };
            return new SettingsStepState(stepController, step, stepView);
        }

        /// <summary>
        /// Uses the generic NumpadStepView bound to a card number model.
        /// </summary>
        private static ISettingsStepState GetCardNumberSettingsStep() {
            var step = new CardNumberSettingsStepModel();

            var stepController = new CardNumberSettingStepController(step);
            var stepView = new NumpadStepView {
                DataContext = step
            };
            return new SettingsStepState(stepController, step, stepView);
        }

        /// <summary>
        /// Same numpad pattern as the card number step, bound to an operation number model.
        /// </summary>
        private static ISettingsStepState GetOperationNumberSettingsStep() {
            var step = new OperationNumberSettingsStepModel();

            var stepController = new OperationNumberSettingStepController(step);
            var stepView = new NumpadStepView {
                DataContext = step
            };
            return new SettingsStepState(stepController, step, stepView);
        }

        private static ISettingsStepState GetMoneySettingsStep(decimal salePrice) {
            var step = new MoneySettingsStepModel(salePrice);

            // This step's controller is obtained from ViewManager.Controllers rather than
            // constructed directly as in the other steps.
            var stepController = ViewManager.Controllers.GetStep(step);
            var stepView = new MoneySettingsStepView {
                DataContext = step
            };
            return new SettingsStepState(stepController, step, stepView);
        }

        /// <summary>
        /// The permission passed in is the one the authorization step demands; every wizard here
        /// passes PAYMENT_SYSTEM_ADMINISTRATION.
        /// </summary>
        private static ISettingsStepState GetAuthSettingsStep(Permission permission) {
            var step = new AuthCardSettingsStepModel(permission);

            var stepController = new AuthCardStepController(step);
            var stepView = new AuthSettingsStepView {
                DataContext = step
            };
            return new SettingsStepState(stepController, step, stepView);
        }
        /// <summary>
        /// When UiDispatcher.CheckAccess reports access, the action runs under the view manager's
        /// progress bar. Otherwise it runs directly on the calling thread with no progress UI.
        /// </summary>
        public static void ExecuteWithProgressBar(Action action, string progressText) {
            if (UiDispatcher.CheckAccess()) {
                ViewManager.ExecuteWithProgressBar(action, progressText);
            } else {
                action();
            }
        }

        /// <summary>
        /// Same rule as above, returning the action's value from either path.
        /// </summary>
        public static T ExecuteWithProgressBar<T>(Func<T> action, string progressText) {
            return UiDispatcher.CheckAccess() ? ViewManager.ExecuteWithProgressBar(action, progressText) : action();
        }

        /// <summary>
        /// The validator may be null, as the overload below passes. The popup result is returned
        /// without any check here.
        /// </summary>
        public static PlastekCard ShowCardPopup(bool isDelivery, Func<PlastekCard, bool> plastekCardValidator) {
            var state = new PlastekCardViewState(isDelivery, plastekCardValidator);
            return ViewManager.ShowPopupWithResult(state);
        }

        public static PlastekCard ShowCardPopup(bool isDelivery) {
            return ShowCardPopup(isDelivery, null);
        }
    }
}
