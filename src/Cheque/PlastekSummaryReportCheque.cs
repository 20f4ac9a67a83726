/*
 * Prints the summary report. After the shared report header, each operation type in Result.Report
 * gets its name and count, a sum when the type carries one, and a separator.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Brarovo.Data;
using Brarovo.Common.Extensions;
using Brarovo.Framework.Common.Print.Tags.Xml;
using Brarovo.Front.Localization.Resources;

namespace Brarovo.CashServer.PaymentSystem.Plastek.Cheque {
    internal sealed class PlastekSummaryReportCheque : PlastekReportCheque<PlastekSummaryReportResult> {
        protected override bool HasSignature { get { return false; } }

        protected override string OperationName { get { return PlastekLocalResources.TaskSummaryReport; } }

        protected override IEnumerable<XElement> PrintBody() {
            List<XElement> result = new List<XElement>();
            foreach(PlastekSummaryReportItem reportItem in Result.Report) {
                result.Add(new F1(new Pair(PlastekDriverHelper.GetOperationName(reportItem.OperationType), reportItem.Count.ToString())));
                // Sum lines appear only for types IsOperationSum accepts, and a missing Sum goes
                // through GetValueOrFakeDefault. Unlike the operations report, no total line
                // follows.
                if(PlastekDriverHelper.IsOperationSum(reportItem.OperationType)) result.Add(new F1(new Pair(PlastekLocalResources.ChequeSum, PlastekDriverHelper.FormatSum(reportItem.Sum.GetValueOrFakeDefault()))));
                result.Add(new Np());
            }
            return base.PrintBody().Concat(result);
        }
    }
}
