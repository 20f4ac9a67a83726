/*
 * Prints the slip for unlocking a card. It asks for a signature, hands the card number to
 * PlastekCardCheque with no cash register, and prints the transaction id and the converted host
 * operation time.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Brarovo.Data;
using Brarovo.Framework.Common.Print.Tags.Xml;
using Brarovo.Front.Localization.Resources;

namespace Brarovo.CashServer.PaymentSystem.Plastek.Cheque {
    internal sealed class PlastekUnlockCardCheque : PlastekCardCheque<PlastekUnlockCardResult> {
        /// <summary>
        /// Unlike PlastekNewCardCheque, this cheque adds no activation warning above the signature.
        /// </summary>
        protected override bool HasSignature {
            get { return true; }
        }

        protected override string OperationName {
            get { return PlastekLocalResources.TaskUnlockCard; }
        }

        public PlastekUnlockCardCheque() {}

        public PlastekUnlockCardCheque(string cardNumber) : base(cardNumber, null) {}

        protected override IEnumerable<XElement> PrintBody() {
            yield return new Left(string.Format(PlastekLocalResources.ChequeTransactionIdPattern, Result.TransactionId));
            yield return new Left(string.Format(PlastekLocalResources.ChequeHostDatePattern, PlastekDriverHelper.ConvertHostDate(Result.OperationTime)));
        }
    }
}
