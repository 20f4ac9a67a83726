using Brarovo.CashServer.PaymentSystem.Plastek.Cheque;
using Brarovo.CashServer.PaymentSystem.Plastek.Settings;
using Brarovo.CashServer.Services;
using Brarovo.CashServer.Services.Data;
using Brarovo.Data;

namespace Brarovo.CashServer.PaymentSystem.Plastek.Reports
{
    /// <summary>
    /// Обертка для отчетов, которые показываются в "Текущей смене", в противном случае выбирают за период.
    /// </summary>
    /// <typeparam name="T">Тип результата работы отчета</typeparam>
    internal abstract class PlastekSessionReport<T> : PlastekReport<T> where T : PlastekReportTaskResult
    {
        /// <summary>
        /// Является ли этот отчет отчетом "текущей смены"
        /// </summary>
        protected bool IsSessionReport { get; private set; }

        /// <summary>
        /// Видим ли отчет на фронте
        /// </summary>
		public override bool IsReportVisible => base.IsReportVisible && !IsSessionReport;

		/// <summary>
		/// Как скрыть данные пользователя
		/// </summary>
		/// <remarks>
		/// Пример изначальной реализации: если вывести отчет с изменение прав доступа, после измениния прав, то как такового отчета не будет и никто его не увидит
		/// </remarks>
		public override bool IsIgnoredInSummary => !IsSessionReport;

        /// <summary>
        /// A session report takes its period from the cafe session of the default cash register
        /// instead of asking the user. An open session runs up to now; a closed one runs up to its
        /// close date.
        /// </summary>
        public override bool ShowSettingsDialog(bool canCancelSettings = true)
        {
            if (IsSessionReport)
            {
                ICafeSession session = ServiceFactory.Instance.CafeSessions[ServiceFactory.Instance.LocalDevices.DefaultCashRegister];
                if (session != null)
                {
                    Settings = new PlastekReportSettings
                    {
                        DateBegin = session.OpenDate,
						DateEnd = session.IsClosed ? session.CloseInfo.CloseDate : System.DateTime.Now
                    };
                }
                else
                {
                    // With no session, settings are cleared, so the method returns false and
                    // nothing is shown.
                    Settings = null;
                }
            }
            else
            {
				// A period report asks for its dates through the dialog without a card.
				return ShowSettingsDialog<PlastekReportSettings>((reportSettings, reportName, _) => PlastekViewManager.ShowPlastekReportConfigWithoutCard(reportSettings, reportName), ref settings, Name, canCancelSettings);
            }

            return Settings != null;
        }

        /// <summary>
        /// The flag is fixed at construction. It decides visibility, summary handling and how
        /// settings are obtained.
        /// </summary>
        protected PlastekSessionReport(string name, bool isSessionReport) : base(name)
        {
            IsSessionReport = isSessionReport;
        }
    }
}
