/*
 * Code-behind for the Plastek page whose click handlers only forward to
 * PlastekConfigurationPageController. Instance commands go through the controller set by
 * SetController, so that call must come before any such button is clicked. Opening and closing a
 * session call the controller's static methods, and Back uses the shared view manager; none of
 * these three needs the field.
 */
using System.Windows;
using Brarovo.Front.Controllers.Core;

namespace Brarovo.CashServer.PaymentSystem.Plastek.View
{
    public sealed partial class PlastekConfigurationView : Brarovo.Front.Common.MVCFramework.View
    {
        /// <summary>
        /// Null until SetController runs; the instance-command handlers dereference it with no
        /// check.
        /// </summary>
        private PlastekConfigurationPageController controller;
        
        public PlastekConfigurationView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Replaces any earlier controller, so later clicks go to the most recent one.
        /// </summary>
        internal void SetController(PlastekConfigurationPageController controllerInternal)
        {
            controller = controllerInternal;
        }

        private void btnAddMoney_Click(object sender, RoutedEventArgs e)
        {
            controller.AddMoney();
        }

        private void btnActivate_Click(object sender, RoutedEventArgs e)
        {
            controller.ActivateCard();
        }

        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            // Uses the static Controller.ViewManager, so Back works before a controller is set.
            Controller.ViewManager.NavigateBackSafe();
        }

        private void btnCardInfo_Click(object sender, RoutedEventArgs e)
        {
            controller.CardInfo();
        }

        private void btnVoidTransaction_Click(object sender, RoutedEventArgs e)
        {
            controller.VoidTransaction();
        }

        private void btnLockCard_Click(object sender, RoutedEventArgs routedEventArgs)
        {
            controller.LockCard();
        }

        private void btnUnlockCard_Click(object sender, RoutedEventArgs routedEventArgs)
        {
            controller.UnlockCard();
        }

        private void btnReplaceCard_Click(object sender, RoutedEventArgs routedEventArgs)
        {
            controller.ReplaceCard();
        }

        private void btnOperationReport_Click(object sender, RoutedEventArgs routedEventArgs)
        {
            controller.ShowOperationReport();
        }

        private void btnTotalsReport_Click(object sender, RoutedEventArgs routedEventArgs)
        {
            controller.ShowTotalsReport();
        }

        private void btnCardReport_Click(object sender, RoutedEventArgs routedEventArgs)
        {
            controller.ShowCardReport();
        }

        private void btnVerifyTotals_Click(object sender, RoutedEventArgs routedEventArgs)
        {
            controller.Verify();
        }

        private void btnOpenSession_Click(object sender, RoutedEventArgs routedEventArgs)
        {
            // Static call; works even when no controller has been set.
            PlastekConfigurationPageController.OpenSession();
        }

        private void btnCloseSession_Click(object sender, RoutedEventArgs routedEventArgs)
        {
            // Like opening, closing goes through the static method and needs no controller.
            PlastekConfigurationPageController.CloseSession();
        }

        private void btnBonusActivate_Click(object sender, RoutedEventArgs routedEventArgs)
        {
            controller.BonusActivate();
        }

        private void btnBonusReplanishment_Click(object sender, RoutedEventArgs routedEventArgs)
        {
            controller.BonusReplanishment();
        }
    }
}
