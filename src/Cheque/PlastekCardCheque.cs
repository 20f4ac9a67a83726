/*
 * Abstract base for receipts tied to one card. It keeps the card number given at construction and
 * appends it, paired with the localized card type, after the header produced by PlastekCheque.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

using Brarovo.CashServer.Services.Data;
using Brarovo.Data;
using Brarovo.Framework.Common.Print.Tags.Xml;
using Brarovo.Front.Localization.Resources;

namespace Brarovo.CashServer.PaymentSystem.Plastek.Cheque
{
    /// <summary>
    /// Чек карты.
    /// </summary>
    internal abstract class PlastekCardCheque<T> : PlastekCheque<T>
        where T : PlastekTaskResult
    {
        private readonly string cardNumber;

        /// <summary>
        /// .ctor.
        /// </summary>
        protected PlastekCardCheque()
        { }

        /// <summary>
        /// .ctor.
        /// </summary>
        /// <param name="cardNumber">Номер карты.</param>
        /// <param name="register">Касса.</param>
        protected PlastekCardCheque(string cardNumber, ICashRegister register) : base(register)
        {
            this.cardNumber = cardNumber;
        }
        
        /// <summary>
        /// The base header is produced first and the card line is concatenated after it. With the
        /// parameterless constructor, cardNumber is null in this line.
        /// </summary>
        protected override IEnumerable<XElement> BeginPrint()
        {
            var header = new XElement[]
                {
                    new Pair(cardNumber, PlastekLocalResources.CardType)
                };

            return base.BeginPrint().Concat(header);
        }
    }
}
