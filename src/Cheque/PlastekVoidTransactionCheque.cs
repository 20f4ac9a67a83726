/*
 * Prints, with a signature line, the cheque for a transaction voided on the Plastek terminal: the
 * resulting balance in large text, then the new transaction id, the voided transaction id and the
 * host operation time. The parameterless constructor builds it without card details; the other
 * passes the card number and register to the base card cheque.
 */
namespace Brarovo.CashServer.PaymentSystem.Plastek.Cheque {
    using System.Collections.Generic;
    using System.Xml.Linq;
    using Brarovo.Common.Extensions;
    using Brarovo.Data;
    using Brarovo.Framework.Common.Print.Tags.Xml;
    using Services.Data;

    using static Brarovo.Front.Localization.Resources.PlastekLocalResources;
    using static PlastekDriverHelper;

    /// <summary>
    /// Cheque for void transaction using Plastek terminal.
    /// </summary>
    internal class PlastekVoidTransactionCheque : PlastekCardCheque<PlastekVoidTransactionResult> {
        protected override bool HasSignature {
            get { return true; }
        }

        protected override string OperationName {
            get { return TaskVoid; }
        }
        
        public PlastekVoidTransactionCheque() {
        }

        public PlastekVoidTransactionCheque(string cardNumber, ICashRegister register) : base(cardNumber, register) {
        }

        /// <summary>
        /// The lines are yielded lazily, so Result is read only when the body is enumerated.
        /// </summary>
        protected override IEnumerable<XElement> PrintBody() {
            yield return new F1(new Pair(
                ChequeBalance,
                FormatSum(Result.Balance.GetValueOrFakeDefault())
            ));

            yield return new Left(string.Format(ChequeTransactionIdPattern, Result.TransactionId));
            yield return new Left(string.Format(ChequeVoidedTransactionIdPattern, Result.VoidedTransactionId));
            yield return new Left(string.Format(ChequeHostDatePattern, ConvertHostDate(Result.OperationTime)));
        }
    }
}
