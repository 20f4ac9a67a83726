/*
 * Requests the operations report from the driver for the date range in settings. The same class
 * serves both the period report and the current-session variant, which differ only in Id and in
 * how the base class fills the dates.
 */
using Brarovo.CashServer.PaymentSystem.Plastek.Cheque;
using Brarovo.CashServer.PaymentSystem.Plastek.Settings;
using Brarovo.CashServer.Reports;
using Brarovo.CashServer.Services;
using Brarovo.Data;
using Brarovo.Front.Localization.Resources;

// ReSharper disable once CheckNamespace
namespace Brarovo.CashServer.PaymentSystem.Plastek.Reports
{
    /// <summary>
    /// Отчет "Операции"
    /// </summary>
    internal sealed class PlastekOperationsReport : PlastekSessionReport<PlastekOperationsReportResult>
    {
        public PlastekOperationsReport(bool isSessionReport) : base(PlastekLocalResources.OperationReport, isSessionReport)
        {
        }

        /// <summary>
        /// Separate Ids keep the session and period instances apart.
        /// </summary>
        public override string Id => IsSessionReport ? "PLASTEK_OPERATIONS_SESSION_REPORT" : "PLASTEK_OPERATIONS_REPORT";

        protected override PlastekReportCheque<PlastekOperationsReportResult> CalculateAction()
        {
            // Both dates go through ToHostDate before the call, and the returned cheque is cast to
            // the operations type the base expects.
            return (PlastekOperationsReportCheque) PlastekDriverHelper.GetOperationsReport(
                PlastekDriverHelper.ToHostDate(settings.DateBegin),
                PlastekDriverHelper.ToHostDate(settings.DateEnd)
            );
        }
    }
}
