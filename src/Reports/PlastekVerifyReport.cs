using System;
using Brarovo.CashServer.PaymentSystem.Plastek.Cheque;
using Brarovo.CashServer.Reports;
using Brarovo.CashServer.Services.Data;
using Brarovo.Data;
using Brarovo.Framework.Common;
using Brarovo.CashServer.Services;
using Brarovo.Front.Localization.Resources;

// ReSharper disable once CheckNamespace
namespace Brarovo.CashServer.PaymentSystem.Plastek.Reports
{
    /// <summary>
    /// Отчет сверки итогов
    /// </summary>
    internal sealed class PlastekVerifyReport : PlastekReport<PlastekVerifyResult>
    {
        private static readonly LogWrapper LogWrapper = new LogWrapper(typeof(PlastekVerifyReport));

		public PlastekVerifyReport() : base(PlastekLocalResources.Verify)
		{
		}

        public override string Id => "PLASTEK_VERIFY_REPORT";

        /// <summary>
        /// Видим ли отчет на фронте
        /// </summary>
        public override bool IsReportVisible => false;

	    /// <summary>
	    /// Одноразовый отчет
	    /// </summary>
	    public override bool IsOneTime => true;

        /// <summary>
        /// Печатать ли отчет при закрытии кассовой смены
        /// </summary>
        /// <remarks>
        /// Оставить true для одноразовых отчетов!
        /// При реализации возможно обратиться к данным из модели
        /// </remarks>
        public override bool PrintOnSessionClose(ICashRegister cashRegister)
        {
            if (!PlastekConfigurationManager.Instance.IsPlastekInstalled)
            {
                return false;
            }
            
            return !CurrentDaySessionsExist(cashRegister);
        }

        /// <summary>
        /// Scans all cafe sessions for another open session with the same operational date as the
        /// register's session. The register's own session is skipped by id.
        /// </summary>
        private static bool CurrentDaySessionsExist(ICashRegister cashRegister)
        {
            var session = ServiceFactory.Instance.CafeSessions[cashRegister];
            var date = GetSessionOperationalDate(session);

            foreach (var sess in ServiceFactory.Instance.FrontEntities.GetAll<Brarovo.CashServer.Data.CafeSession>())
            {
                // The check comes first so FriendlyName is not read when debug logging is off.
                if (LogWrapper.Log.IsDebugEnabled)
                {
                    LogWrapper.Log.DebugFormat("Checking session with id {0} and cash register {1}", sess.Id, sess.CashRegister.FriendlyName);
                }

                if (session.Id == sess.Id || sess.IsClosed || !date.Equals(GetSessionOperationalDate(sess))) 
                    continue;
                
                if (LogWrapper.Log.IsDebugEnabled)
                {
                    LogWrapper.Log.DebugFormat("Session with id {0} and cash register {1} is opened", sess.Id, sess.CashRegister.FriendlyName);
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// A session opened before the day start time belongs to the previous day. Example: with a
        /// start of 06:00, a session opened at 02:30 on the 10th counts as the 9th, and one opened
        /// at 07:00 counts as the 10th.
        /// </summary>
        private static DateTime GetSessionOperationalDate(ICafeSession session)
        {
            var setup = ServiceFactory.Instance.Config.CafeSetup.Instance;
            var startTime = setup.BusinessDateSettings.DayStartTime;
            var openDate = session.OpenDate;
            return openDate.TimeOfDay.TotalMinutes < startTime.TotalMinutes ? openDate.AddDays(-1).Date : openDate.Date;
        }

	    /// <summary>
		/// Как скрыть данные пользователя
		/// </summary>
		/// <remarks>
		/// Пример изначальной реализации: если вывести отчет с изменение прав доступа, после измениния прав, то как такового отчета не будет и никто его не увидит
		/// </remarks>
		public override bool IsIgnoredInSummary
		{
			get { return true; }
		}

		/// <summary>
		/// Требуется ли показывать методу Show диалог
		/// </summary>
		/// <remarks>
		/// Если нет, то Show будет вызван без предварительного запуска ShowSettingsDialog
		/// </remarks>
		public override bool HasSettingsDialog
		{
			// Verification needs no period or card, so Show runs without a settings dialog.
			get { return false; }
		}

		protected override PlastekReportCheque<PlastekVerifyResult> CalculateAction()
		{
			return PlastekDriverHelper.VerifyTransactions();
		}
	}
}
