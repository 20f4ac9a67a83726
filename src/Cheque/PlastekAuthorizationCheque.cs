/*
 * Prints the card authorization receipt and requests a signature. Unlike the other card receipts,
 * the sale amount and the top-up amount come from the constructor and are kept in fields. The
 * authorization id, transaction id and host time come from Result, and the card line is added by
 * PlastekCardCheque.
 */
using System.Collections.Generic;
using System.Xml.Linq;

using Brarovo.CashServer.Services.Data;
using Brarovo.Data;
using Brarovo.Framework.Common.Print.Tags.Xml;
using Brarovo.Front.Localization.Resources;

namespace Brarovo.CashServer.PaymentSystem.Plastek.Cheque
{
    /// <summary>
    /// Чек авторизации карты.
    /// </summary>
    internal sealed class PlastekAuthorizationCheque : PlastekCardCheque<PlastekAuthorizationResult>
    {
        /// <summary>
        /// Amounts printed on the receipt exactly as the caller gave them. The parameterless
        /// constructor leaves both at zero.
        /// </summary>
        private readonly decimal sum;
        private readonly decimal sumToAdd;
        
        protected override bool HasSignature
        {
            get { return true; }
        }

        protected override string OperationName
        {
            get { return PlastekLocalResources.TaskAuthorization; }
        }

        /// <summary>
        /// .ctor.
        /// </summary>
        public PlastekAuthorizationCheque()
        { }

        /// <summary>
        /// .ctor.
        /// </summary>
        /// <param name="cardNumber">Номер карты.</param>
        /// <param name="sum">Сумма чека.</param>
        /// <param name="sumToAdd">Сумма пополнения.</param>
        /// <param name="register">Касса.</param>
        public PlastekAuthorizationCheque(string cardNumber, decimal sum, decimal sumToAdd, ICashRegister register)
            : base(cardNumber, register)
        {
            this.sum = sum;
            this.sumToAdd = sumToAdd;
        }

        /// <summary>
        /// The two amount lines use the stored fields and always print, so a sum of 150 with
        /// sumToAdd 0 still shows a replenishment line of zero. The authorization id from Result
        /// follows them.
        /// </summary>
        protected override IEnumerable<XElement> PrintBody()
        {
            yield return new F1(new Pair(PlastekLocalResources.ChequeSum, PlastekDriverHelper.FormatSum(sum)));
            yield return new F1(new Pair(PlastekLocalResources.ChequeReplenishment, PlastekDriverHelper.FormatSum(sumToAdd)));
            yield return new Left(string.Format(PlastekLocalResources.ChequeAuthIdPattern, Result.AuthId));

            yield return new Left(string.Format(PlastekLocalResources.ChequeTransactionIdPattern, Result.TransactionId));
            yield return new Left(string.Format(PlastekLocalResources.ChequeHostDatePattern, PlastekDriverHelper.ConvertHostDate(Result.OperationTime)));
        }
    }
}
