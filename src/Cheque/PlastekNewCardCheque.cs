/*
 * Base for cheques of card-issuing operations. It requests a signature and puts a centred
 * activation warning ahead of whatever signature lines the base class produces.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Brarovo.Data;
using Brarovo.CashServer.Services.Data;
using Brarovo.Framework.Common.Print.Tags.Xml;
using Brarovo.Front.Localization.Resources;

namespace Brarovo.CashServer.PaymentSystem.Plastek.Cheque {
    internal abstract class PlastekNewCardCheque<T> : PlastekCardCheque<T> where T : PlastekTaskResult {
        protected PlastekNewCardCheque() {}

        /// <summary>
        /// Passes null as the second base argument, so new-card cheques carry no cash register.
        /// </summary>
        protected PlastekNewCardCheque(string cardNumber) : base(cardNumber, null) {}

        protected override bool HasSignature {
            get { return true; }
        }

        protected override IEnumerable<XElement> PrintSignature() {
            return new XElement[] {
                new Center(PlastekLocalResources.ChequeActivationWarning)
            }.Concat(base.PrintSignature());
        }
    }
}
