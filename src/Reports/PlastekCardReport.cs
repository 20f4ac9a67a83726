/*
 * Builds the loyalty card report. The dialog collects a card and a date range into the inherited
 * settings field. CalculateAction then passes them to PlastekDriverHelper, converting both dates
 * with ToHostDate first.
 */
using Brarovo.CashServer.PaymentSystem.Plastek.Cheque;
using Brarovo.CashServer.PaymentSystem.Plastek.Settings;
using Brarovo.CashServer.Reports;
using Brarovo.Data;
using Brarovo.Front.Localization.Resources;

// ReSharper disable once CheckNamespace
namespace Brarovo.CashServer.PaymentSystem.Plastek.Reports
{
    internal sealed class PlastekCardReport : PlastekReport<PlastekCardReportResult>
    {
        public PlastekCardReport() : base(PlastekLocalResources.CardReport)
        {
        }

        /// <summary>
        /// Отчет карты лояльности
        /// </summary>
        public override string Id => "PLASTEK_CARD";

        /// <summary>
        /// Как скрыть данные пользователя
        /// </summary>
        public override bool IsIgnoredInSummary => true;

        /// <summary>
        /// Открыть диалог конфигурирования внешнего отчета
        /// </summary>
        /// <returns>Если отчет нужно вывести, + производит подсчет данных</returns>
		public override bool ShowSettingsDialog(bool canCancelSettings = true)
        {
			// The lambda opens the card-aware config view. settings is passed by ref, so the
			// dialog's result replaces the cached settings object that CalculateAction reads
			// later.
			return ShowSettingsDialog<PlastekReportSettings>((reportSettings, reportName, _) => PlastekViewManager.ShowPlastekReportConfigWithCard(reportSettings, reportName), ref settings, Name, canCancelSettings);
        }

		protected override PlastekReportCheque<PlastekCardReportResult> CalculateAction()
		{
			// If no card has been chosen yet, the dialog opens first so the user can pick one
			// before the driver is queried.
			if (settings.PlastekCard == null)
			{
				ShowSettingsDialog();
			}
				
			return (PlastekCardReportCheque)PlastekDriverHelper.GetCardReport(settings.PlastekCard, PlastekDriverHelper.ToHostDate(settings.DateBegin), PlastekDriverHelper.ToHostDate(settings.DateEnd));
		}
    }
}
