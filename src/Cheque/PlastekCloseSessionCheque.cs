/*
 * Builds the slip for closing a payment-system session. Its body is three left-aligned lines
 * filled from the close-session result: the shift id, the transaction id and the host operation
 * time converted by PlastekDriverHelper.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Brarovo.Data;
using Brarovo.Framework.Common.Print.Tags.Xml;
using Brarovo.Front.Localization.Resources;

namespace Brarovo.CashServer.PaymentSystem.Plastek.Cheque {
    internal sealed class PlastekCloseSessionCheque : PlastekCheque<PlastekCloseSessionResult> {
        /// <summary>
        /// A session close asks for no signature block, unlike the card cheques that return true
        /// here.
        /// </summary>
        protected override bool HasSignature {
            get { return false; }
        }

        protected override string OperationName {
            get { return PlastekLocalResources.TaskCloseSession; }
        }

        protected override IEnumerable<XElement> PrintBody() {
            yield return new Left(string.Format(PlastekLocalResources.ChequeSessionIdPattern, Result.ShiftId));
            yield return new Left(string.Format(PlastekLocalResources.ChequeTransactionIdPattern, Result.TransactionId));
            yield return new Left(string.Format(PlastekLocalResources.ChequeHostDatePattern, PlastekDriverHelper.ConvertHostDate(Result.OperationTime)));
        }
    }
}
