/*
 * Holds one shared instance per report kind, each created on first access through its property.
 * VisibleReports lists the card, operations and summary period reports; the session variants and
 * the verify report are reachable only through their own properties.
 */
using System.Collections.Generic;
using Brarovo.CashServer.Services;
using Brarovo.CashServer.Services.Data;

namespace Brarovo.CashServer.PaymentSystem.Plastek.Reports
{
    internal static class PlastekReports
    {
        private static IReport cardReport;
        public static IReport CardReport
        {
            get { return cardReport ?? (cardReport = new PlastekCardReport()); }
        }

        private static IReport operationsReport;
        public static IReport OperationsReport
        {
            // false selects the period variant; OperationsSessionReport passes true.
            get { return operationsReport ?? (operationsReport = new PlastekOperationsReport(false)); }
        }

        private static IReport operationsSessionReport;
        public static IReport OperationsSessionReport
        {
            get { return operationsSessionReport ?? (operationsSessionReport = new PlastekOperationsReport(true)); }
        }

        private static IReport summaryReport;
        public static IReport SummaryReport
        {
            get { return summaryReport ?? (summaryReport = new PlastekSummaryReport(false)); }
        }

        private static IReport summarySessionReport;
        public static IReport SummarySessionReport
        {
            get { return summarySessionReport ?? (summarySessionReport = new PlastekSummaryReport(true)); }
        }

        private static IReport verifyReport;
        public static IReport VerifyReport
        {
            get { return verifyReport ?? (verifyReport = new PlastekVerifyReport()); }
        }

		/// <summary>
		/// This initializer runs during static initialization and calls the getters, so the list
		/// holds the same instances those properties return later.
		/// </summary>
		public static readonly List<IReport> VisibleReports = new List<IReport>
		{
			CardReport,
			OperationsReport,
			SummaryReport
		};
    }
}
