/*
 * Prints the slip for replacing a card. It inherits the signature request and the activation
 * warning from PlastekNewCardCheque.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Brarovo.Data;
using Brarovo.Framework.Common.Print.Tags.Xml;
using Brarovo.Front.Localization.Resources;

namespace Brarovo.CashServer.PaymentSystem.Plastek.Cheque {
    internal sealed class PlastekReplaceCardCheque : PlastekNewCardCheque<PlastekReplaceCardResult> {
        public PlastekReplaceCardCheque() {}

        /// <summary>
        /// The card number goes to PlastekNewCardCheque, which supplies no cash register.
        /// </summary>
        public PlastekReplaceCardCheque(string cardNumber) : base(cardNumber) {}

        protected override string OperationName {
            get { return PlastekLocalResources.TaskReplaceCard; }
        }

        /// <summary>
        /// The body is made of transaction-id lines followed by the host operation time converted
        /// by PlastekDriverHelper.ConvertHostDate.
        /// </summary>
        protected override IEnumerable<XElement> PrintBody() {
            yield return new Left(string.Format(PlastekLocalResources.ChequeTransactionIdPattern, Result.TransactionId));
            yield return new Left(string.Format(PlastekLocalResources.ChequeCancelTransactionIdPattern, Result.TransactionId));
            yield return new Left(string.Format(PlastekLocalResources.ChequeHostDatePattern, PlastekDriverHelper.ConvertHostDate(Result.OperationTime)));
        }
    }
}
