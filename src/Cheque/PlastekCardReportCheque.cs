/*
 * Prints a history receipt for one card on top of the generic report receipt. The base body comes
 * first, then the card number line and a separator. After that comes one block per entry in
 * Result.Report, and finally the count of operations.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

using Brarovo.Common.Extensions;
using Brarovo.Data;
using Brarovo.Framework.Common.Print.Tags.Xml;
using Brarovo.Front.Localization.Resources;

namespace Brarovo.CashServer.PaymentSystem.Plastek.Cheque
{
    /// <summary>
    /// Чек отчета по карте.
    /// </summary>
    internal sealed class PlastekCardReportCheque : PlastekReportCheque<PlastekCardReportResult>
    {
        private readonly string cardNumber;
        
        protected override bool HasSignature
        {
            get { return false; }
        }
        
        protected override string OperationName
        {
            get { return PlastekLocalResources.TaskCardReport; }
        }

        /// <summary>
        /// .ctor.
        /// </summary>
        /// <param name="cardNumber">Номер карты.</param>
        public PlastekCardReportCheque(string cardNumber)
        {
            this.cardNumber = cardNumber;
        }

        /// <summary>
        /// Builds the whole list eagerly instead of yielding, then appends it after
        /// base.PrintBody(). Each entry adds a date/operation pair, the location, a
        /// terminal-login-transaction line, an optional sum line, the balance and a separator,
        /// which is five or six elements.
        /// </summary>
        protected override IEnumerable<XElement> PrintBody()
        {
            var operations = new List<XElement>
                {
                    new Pair(cardNumber, PlastekLocalResources.CardType),
                    new Np()
                };

            foreach (var item in Result.Report)
            {
                operations.Add(new Pair(PlastekDriverHelper.ConvertHostDate(item.OperationTime), PlastekDriverHelper.GetOperationName(item.OperationType)));
                operations.Add(new Left(item.LocationName));
                operations.Add(new Left(item.TerminalId, " ", item.Login, " ", item.TransactionId));
                // The sum line is added only for operation types that IsOperationSum accepts. The
                // balance line follows for every entry.
                if (PlastekDriverHelper.IsOperationSum(item.OperationType))
                {
                    operations.Add(new Left(string.Format(PlastekLocalResources.ChequeSumPattern, PlastekDriverHelper.FormatSum(item.Sum.GetValueOrFakeDefault()))));
                }
                operations.Add(new Left(string.Format(PlastekLocalResources.ChequeBalancePattern, PlastekDriverHelper.FormatSum(item.Balance.GetValueOrFakeDefault()))));
                operations.Add(new Np());
            }

            // The total counts report entries, not printed lines, so a report with two entries
            // prints 2 here.
            operations.Add(new F1(string.Format(PlastekLocalResources.ChequeTotalOperationsPattern, Result.Report.Count)));

            return base.PrintBody().Concat(operations);
        }
    }
}
