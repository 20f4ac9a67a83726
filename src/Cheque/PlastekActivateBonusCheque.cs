/*
 * Prints the receipt for activating a card's issue bonus. The base new-card receipt supplies the
 * header, and this class fills the body from the Result object. The body gives the amount,
 * balance, bonus percent and bonus amount, then the transaction id and host time.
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
    /// Чек активации бонуса карты по выпуску.
    /// </summary>
    internal sealed class PlastekActivateBonusCheque : PlastekNewCardCheque<PlastekActivateBonusResult>
    {
        /// <summary>
        /// .ctor.
        /// </summary>
        public PlastekActivateBonusCheque()
        { }

        /// <summary>
        /// .ctor.
        /// </summary>
        /// <param name="cardNumber">Номер карты</param>
        public PlastekActivateBonusCheque(string cardNumber)
            : base(cardNumber)
        { }

        protected override string OperationName
        {
            get { return PlastekLocalResources.TaskActivateBonus; }
        }

        /// <summary>
        /// Body lines are yielded lazily in a fixed order, so Result is read only when the sequence
        /// is enumerated. Sums go through PlastekDriverHelper.FormatSum and the host time goes
        /// through ConvertHostDate.
        /// </summary>
        protected override IEnumerable<XElement> PrintBody()
        {
            yield return new F1(new Pair(PlastekLocalResources.ChequeSum, PlastekDriverHelper.FormatSum(Result.Sum.GetValueOrFakeDefault())));
            yield return new F1(new Pair(PlastekLocalResources.ChequeBalance,
                PlastekDriverHelper.FormatSum(Result.Balance.GetValueOrFakeDefault())));
            // The bonus percent goes straight into the pattern rather than through FormatSum, so
            // its formatting comes from the resource pattern.
            yield return new Left(string.Format(PlastekLocalResources.ChequeBonusPercentPattern, Result.BonusPercent.GetValueOrFakeDefault()));
            yield return new Left(string.Format(PlastekLocalResources.ChequeBonusSumPattern, PlastekDriverHelper.FormatSum(Result.Bonus.GetValueOrFakeDefault())));

            yield return new Left(string.Format(PlastekLocalResources.ChequeTransactionIdPattern, Result.TransactionId));
            yield return new Left(string.Format(PlastekLocalResources.ChequeHostDatePattern, PlastekDriverHelper.ConvertHostDate(Result.OperationTime)));
        }
    }
}
