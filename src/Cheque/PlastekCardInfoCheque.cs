/*
 * Prints the card information receipt, built without a cash register and without a signature.
 * After three amount lines it resolves the numeric status from Result into a PlastekCardStatus.
 * The resulting flag decides whether the activation date, bonus percent, last use and expiry lines
 * are printed. The transaction id and host time always close the receipt.
 */
using System.Collections.Generic;
using System.Xml.Linq;

using Brarovo.Common.Extensions;
using Brarovo.Data;
using Brarovo.Framework.Common.Print.Tags.Xml;
using Brarovo.Front.Localization.Resources;

namespace Brarovo.CashServer.PaymentSystem.Plastek.Cheque
{
    /// <summary>
    /// Чек информации по карте.
    /// </summary>
    internal sealed class PlastekCardInfoCheque : PlastekCardCheque<PlastekCardInfoResult>
    {
        /// <summary>
        /// .ctor.
        /// </summary>
        public PlastekCardInfoCheque()
        { }
        
        /// <summary>
        /// .ctor.
        /// </summary>
        /// <param name="cardNumber">Номер карты.</param>
        public PlastekCardInfoCheque(string cardNumber)
            : base(cardNumber, null)
        { }

        protected override bool HasSignature
        {
            get { return false; }
        }
        
        protected override string OperationName
        {
            get { return PlastekLocalResources.TaskCardInfo; }
        }

        protected override IEnumerable<XElement> PrintBody()
        {
            yield return new F1(new Pair(PlastekLocalResources.ChequeBalance,
                PlastekDriverHelper.FormatSum(Result.Balance.GetValueOrFakeDefault())));
            yield return new F1(new Pair(PlastekLocalResources.ChequeTotalBalance,
                PlastekDriverHelper.FormatSum(Result.TotalBalance.GetValueOrFakeDefault())));
            yield return new F1(new Pair(PlastekLocalResources.ChequeTotalPayment,
                PlastekDriverHelper.FormatSum(Result.TotalPayment.GetValueOrFakeDefault())));

            bool isActiveCard;
            // The status line is yielded first and the flag is read only afterwards. This way the
            // optional lines depend on the same lookup that produced the printed status.
            yield return PrintCardStatus(out isActiveCard);

            // Any known status other than not-registered counts as active, so stopped, blocked or
            // replaced cards also print these lines. A status code that matches no known value
            // skips them.
            if (isActiveCard)
            {
                yield return new Left(string.Format(PlastekLocalResources.ChequeActivationDatePattern, PlastekDriverHelper.ConvertHostDate(Result.ActivationTime)));
                yield return new Left(string.Format(PlastekLocalResources.ChequeBonusPercentPattern, Result.BonusPercent.GetValueOrFakeDefault()));
                yield return new Left(string.Format(PlastekLocalResources.ChequeLastOperationDatePattern, PlastekDriverHelper.ConvertHostDate(Result.LastUsedTime)));
                yield return new Left(string.Format(PlastekLocalResources.ChequeExpirationDatePattern, PlastekDriverHelper.ConvertHostDate(Result.ExpirationTime)));
            }

            yield return new Left(string.Format(PlastekLocalResources.ChequeTransactionIdPattern, Result.TransactionId));
            yield return new Left(string.Format(PlastekLocalResources.ChequeHostDatePattern, PlastekDriverHelper.ConvertHostDate(Result.OperationTime)));
        }

        /// <summary>
        /// Looks the status up once through FindByValue. A value matching none of the known
        /// statuses gives null, which makes the card count as inactive.
        /// </summary>
        private XElement PrintCardStatus(out bool isActiveCard)
        {
            var status = PlastekCardStatusHelper.FindByValue(Result.Status);

            isActiveCard = status != null && status != PlastekCardStatus.STATUS_NOT_REGISTERED;

            return new Left(status.GetLocalizedFriendlyName());
        }
    }
}
