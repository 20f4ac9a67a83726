/*
 * Guards entry to the Plastek configuration page and then shows it. BeforeEnterOverride runs its
 * checks in order: the local service requirement, the plugin installation error, the choice of a
 * cash register with an open cafe session, and the permission check. It returns false at the first
 * failure, so the state is not entered. The chosen register is stored in a field that Enter reads,
 * so Enter depends on BeforeEnterOverride having succeeded first.
 */
using System.Linq;
using Brarovo.Data;
using Brarovo.CashServer.Services.Data.Settings;
using Brarovo.CashServer.Services.Data;
using Brarovo.Framework.Common;
using Brarovo.Front.Controllers.Core;
using Brarovo.Front.Controllers.Extensions;
using Brarovo.Front.Controllers.Interfaces.Settings;
using Brarovo.Front.Localization.Resources;
using Brarovo.CashServer.PaymentSystem.Plastek.Settings;
using Brarovo.Front.Common.MVCFramework.ModelInterfaces.Settings;
using Brarovo.CashServer.PaymentSystem.Plastek.View;
using Brarovo.Front.Controllers;
using Brarovo.Front.Main.MVC;
using Brarovo.Front.Main.MVC.States;
using Brarovo.Front.Common.MVCFramework;
using Brarovo.Front.Main.Settings;


namespace Brarovo.CashServer.PaymentSystem.Plastek {
    internal sealed class PlastekConfigPageState : ScreenState {
        private ICashRegister register;

        protected override bool BeforeEnterOverride(IScreenState oldState, bool navigatingBackward) {
            if (!PluginConfigPageRequirements.LocalService.IsMatch()) {
                return false;
            }
            var pluginError = PlastekConfigurationManager.Instance.PlastekInstalledErrorMessage;
            if (!pluginError.IsNullOrEmpty()) {
                Controller.ViewManager.MessageBox.ShowOk(pluginError, PlastekLocalResources.Plastek, false);
                return false;
            }
            // Only registers with an open cafe session are offered. A null choice, for whatever
            // reason, aborts entry before the permission prompt is shown.
            var cashRegisters = ViewState.Services.LocalDevices.CashRegisters.Where(cr=> ViewState.Services.CafeSessions.IsCafeSessionOpen(cr)).ToList();
            register = ViewState.ViewManager.ChooseCashRegister(cashRegisters);
            if (register == null) {
                return false;
            }
            // Entry goes ahead only when the permission check returns a non-null result.
            return Controller.ViewManager.MessageBox.ShowCheckPermission(Permission.PAYMENT_SYSTEM_ADMINISTRATION) != null;
        }

        public override void Enter() {
            var configPage = ViewState.ViewFactory.GetView<PlastekConfigurationView>();
            // The controller passes through AddDisposable before SetController. It is built with
            // the register chosen in BeforeEnterOverride.
            configPage.SetController(AddDisposable(new PlastekConfigurationPageController(register)));

            View = configPage;

        }
    }
}
