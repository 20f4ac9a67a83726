/*
 * Requests the totals report from the driver for the date range in settings, converting both dates
 * with ToHostDate. When isSessionReport is true, the base class fills that range from the current
 * cash register session instead of a dialog.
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
	/// Суммарный отчет
	/// </summary>
	internal sealed class PlastekSummaryReport : PlastekSessionReport<PlastekSummaryReportResult>
	{
		public PlastekSummaryReport(bool isSessionReport) : base(PlastekLocalResources.TotalsReport, isSessionReport)
		{
		}

		/// <summary>
		/// Session and period instances get separate Ids.
		/// </summary>
		public override string Id => IsSessionReport ? "PLASTEK_SUMMARY_SESSION_REPORT" : "PLASTEK_SUMMARY_REPORT";

		protected override PlastekReportCheque<PlastekSummaryReportResult> CalculateAction()
		{
			return (PlastekSummaryReportCheque) PlastekDriverHelper.GetSummaryReport(
					PlastekDriverHelper.ToHostDate(settings.DateBegin),
					PlastekDriverHelper.ToHostDate(settings.DateEnd)
				);
		}
	}
}
