/*
 * Base for report cheques, which are not auto-printed. Every report body starts with start and end
 * date lines, a separator, an F1-wrapped centred card-type heading and another separator.
 * Subclasses concatenate their items after this header.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Brarovo.Data;
using Brarovo.Framework.Common.Print.Tags.Xml;
using Brarovo.Front.Localization.Resources;

namespace Brarovo.CashServer.PaymentSystem.Plastek.Cheque {
    internal abstract class PlastekReportCheque<T> : PlastekCheque<T> where T : PlastekReportTaskResult {
        internal override bool AutoPrint { get { return false; } }

        protected override IEnumerable<XElement> PrintBody() {
            yield return new Left(string.Format(PlastekLocalResources.ChequeStartDatePattern, PlastekDriverHelper.ConvertHostDate(Result.StartTime)));
            yield return new Left(string.Format(PlastekLocalResources.ChequeEndDatePattern, PlastekDriverHelper.ConvertHostDate(Result.EndTime)));
            yield return new Np();
            yield return new F1(new Center(PlastekLocalResources.CardType));
            yield return new Np();
    }

        public Doc GetMarkup() {
            object[] body = GetBody();
            // When GetBody returns null, the result is an empty Doc and MakeDoc is not called.
            return body == null ? new Doc() : MakeDoc(body, false, false);
        }
    }
}
