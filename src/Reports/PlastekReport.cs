using Brarovo.CashServer.PaymentSystem.Plastek.Cheque;
using Brarovo.CashServer.PaymentSystem.Plastek.Settings;
using Brarovo.CashServer.Reports;
using Brarovo.CashServer.Services;
using Brarovo.Data;
using System.Xml.Linq;
using Brarovo.CashServer.Services.Data;
using Brarovo.CashServer.Services.Data.Reports;
using Brarovo.Front.Localization.Resources;
using Brarovo.CashServer.Services.Data.ReportSettings.Interfaces;

// ReSharper disable once CheckNamespace
namespace Brarovo.CashServer.PaymentSystem.Plastek.Reports
{
    /// <summary>
    /// Base for Plastek reports. The settings dialog supplies dates, Calculate fetches a cheque
    /// from the driver, and GetMarkup renders that cheque.
    /// </summary>
    internal abstract class PlastekReport<T> : RegularReport
		where T : PlastekReportTaskResult
    {
		/// <summary>
		/// Настройки конфигурирования внешнего отчета
		/// </summary>
		/// <remarks>
		/// Можно сказать кэш, чтобы не показывать каждый раз диалог если уже показывали, но не выбрали в нем даты (хранят даты)
		/// </remarks>
		protected PlastekReportSettings settings;

		/// <summary>
		/// Settings are created here, so they are never null before a dialog runs. Dates kept in
		/// them survive a dialog closed without a choice.
		/// </summary>
		protected PlastekReport(string name)
		{
			PlastekReportName = name;

			//Проинициализируем пустую структуру, чтобы сохранить даты (если берутся из диалога, а там их не выбрали)
			settings = new PlastekReportSettings();
		}

		protected abstract PlastekReportCheque<T> CalculateAction();

    	private string PlastekReportName { get; set; }

        private PlastekReportCheque<T> Cheque { get; set; }

		/// <summary>
		/// Идентификатор отчета
		/// </summary>
		public override string Name
		{
			get { return PlastekReportName; }
		}

		/// <summary>
		/// Категория, в которой будет показываться кнопка отчета в окне отчетов с фронта
		/// </summary>
		public override string Category
		{
			get { return PlastekLocalResources.PlastekReportCategory; }
		}

		/// <summary>
		/// Требуемая для выполнения отчета информация
		/// Нужна для отчетов, которые считаются на сервере для конкретного Клиента (а не на кассе)
		/// </summary>
		public override ReportRequirements Requirements { get { return ReportRequirements.RegistrationCode; } }
		/// <summary>
		/// Внешний ли это отчет (если нужно посчитать еще один документ из отдельного диалога и вывести по результатам)
		/// </summary>
		public override bool IsExternalReport
		{
			get { return true; }
		}

		/// <summary>
		/// Видим ли отчет на фронте
		/// </summary>
		public override bool IsReportVisible
		{
            get
            {
                // The report is hidden on waiter stations and wherever Plastek is not installed.
                return 
					!ModelFactory.GroupSettings.IsWaiterStation 
					&& PlastekConfigurationManager.Instance.IsPlastekInstalled;
            }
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
			get { return true; }
		}

		/// <summary>
		/// Настройки конфигурирования внешнего отчета
		/// </summary>
		public override IReportSettings Settings
		{
			// Assigning settings of another type makes the cast throw. Assigning null leaves
			// settings null, and CalculateAction in derived reports then fails.
			set { settings = (PlastekReportSettings) value; }
			get { return settings; }
		}

		/// <summary>
		/// Произвести подсчет данных
		/// </summary>
		public override void Calculate()
		{
			//Внутри себя посчитаем в соответствии с конретной задачей
			Cheque = CalculateAction();
		}

		/// <summary>
		/// Преобразовать результат работы отчета в разметку
		/// </summary>
		public override XElement GetMarkup()
		{
			// Calculate must run before this. Until then Cheque is null and this call throws.
			return Cheque.GetMarkup();
		}
	}
}
