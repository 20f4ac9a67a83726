/*
 * Prints the slip for voiding a card payment. It asks for a signature, and its body shows the
 * remaining balance, the new transaction id, the id of the voided transaction and the host
 * operation time.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Brarovo.Data;
using Brarovo.CashServer.Services.Data;
using Brarovo.Common.Extensions;
using Brarovo.Framework.Common.Print.Tags.Xml;
using Brarovo.Front.Localization.Resources;

namespace Brarovo.CashServer.PaymentSystem.Plastek.Cheque {
    internal sealed class PlastekReturnTransactionCheque : PlastekCardCheque<PlastekReturnPaymentResult> {
        protected override bool HasSignature {
            get { return true; }
        }

        protected override string OperationName {
            get { return PlastekLocalResources.TaskVoid; }
        }

        public PlastekReturnTransactionCheque() {}

        /// <summary>
        /// Unlike the other card cheques here, this constructor forwards a cash register instead of
        /// null.
        /// </summary>
        public PlastekReturnTransactionCheque(string cardNumber, ICashRegister register) : base(cardNumber, register) {}

        protected override IEnumerable<XElement> PrintBody() {
            // The balance is printed as an F1-wrapped label/value pair. A missing Balance falls
            // back to GetValueOrFakeDefault before FormatSum.
            yield return new F1(new Pair(PlastekLocalResources.ChequeBalance, PlastekDriverHelper.FormatSum(Result.Balance.GetValueOrFakeDefault())));
            yield return new Left(string.Format(PlastekLocalResources.ChequeTransactionIdPattern, Result.TransactionId));
            yield return new Left(string.Format(PlastekLocalResources.ChequeVoidedTransactionIdPattern, Result.ReturnedTransactionId));
            yield return new Left(string.Format(PlastekLocalResources.ChequeHostDatePattern, PlastekDriverHelper.ConvertHostDate(Result.OperationTime)));
        }
    }
}
