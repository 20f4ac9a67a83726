/*
 * Prints the operations report. The shared period and card-type header from PlastekReportCheque
 * comes first, then a block of lines for each operation in Result.Report, then an F1-wrapped
 * total.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Brarovo.Data;
using Brarovo.Common.Extensions;
using Brarovo.Framework.Common.Print.Tags.Xml;
using Brarovo.Front.Localization.Resources;

namespace Brarovo.CashServer.PaymentSystem.Plastek.Cheque {
    internal sealed class PlastekOperationsReportCheque : PlastekReportCheque<PlastekOperationsReportResult> {
        protected override bool HasSignature {
            get { return false; }
    }

        protected override string OperationName {
            get { return PlastekLocalResources.TaskOperationsReport; }
        }

        protected override IEnumerable<XElement> PrintBody() {
            List<XElement> result = new List<XElement>();
            // Each item yields four or five elements: a pair of time and operation name, card
            // number with transaction id, an optional sum, the balance, and an Np separator.
            foreach(PlastekOperationsReportItem reportItem in Result.Report) {
                result.Add(new Pair(PlastekDriverHelper.ConvertHostDate(reportItem.OperationTime), PlastekDriverHelper.GetOperationName(reportItem.OperationType)));
                result.Add(new Left(reportItem.CardNumber, " ", reportItem.TransactionId));
                // The sum line appears only for types IsOperationSum accepts; a missing Sum or
                // Balance goes through GetValueOrFakeDefault before FormatSum.
                if(PlastekDriverHelper.IsOperationSum(reportItem.OperationType)) result.Add(new Left(string.Format(PlastekLocalResources.ChequeSumPattern, PlastekDriverHelper.FormatSum(reportItem.Sum.GetValueOrFakeDefault()))));
                result.Add(new Left(string.Format(PlastekLocalResources.ChequeBalancePattern, PlastekDriverHelper.FormatSum(reportItem.Balance.GetValueOrFakeDefault()))));
                result.Add(new Np());
            }
            // The total is the item count, so an empty report prints the header and a total of
            // zero.
            result.Add(new F1(string.Format(PlastekLocalResources.ChequeTotalOperationsPattern, Result.Report.Count)));
            return base.PrintBody().Concat(result);
    }
}
}
