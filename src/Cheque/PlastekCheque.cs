/*
 * Builds the printed slips for a Plastek terminal operation. A task callback stores either a typed
 * result through TaskCompleted or an error through TaskFailed, and Print later turns that stored
 * state into one or two receipt documents for the default cash register. GetBody assembles the
 * shared sections: the header lines, the subclass's PrintBody, the terminal and login, and an
 * outcome line. MakeDoc wraps those sections with the cafe header and any copy or repeat marks,
 * and FinishPrint decides how many documents to produce. A successful result takes priority over a
 * stored error, and calling Print before either callback throws.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;
using Brarovo.CashServer.Services;
using Brarovo.CashServer.Agent.Print;
using Brarovo.Common.Extensions;
using Brarovo.Data;
using Brarovo.Framework.Common;
using Brarovo.Framework.Common.Print.Tags.Xml;
using Brarovo.Framework.Data;
using Brarovo.CashServer.Services.Data;
using Brarovo.CashServer.Services.Data.Orders;
using Brarovo.CashServer.PaymentSystem;
using Brarovo.Front.Common.Core;
using Brarovo.Front.Localization.Resources;

namespace Brarovo.CashServer.PaymentSystem.Plastek.Cheque {
    internal abstract class PlastekCheque<T> : ICheque where T : PlastekTaskResult {
        private const string DateToLeft = "HH:mm:ss";
        private const string DateToRight = "dd.MM.yyyy";

        private string plastekTerminal;
        private string plastekLogin;
        private T result;
        private AgentErrorResult errorResult;
        /// <summary>
        /// Counts finished print runs; MakeDoc shows it as a repeat mark only once it is above
        /// zero, so the first run carries none.
        /// </summary>
        private int printCount = 0;

        protected readonly ICashRegister cashRegister;
        protected abstract bool HasSignature { get; }
        protected abstract string OperationName { get; }

        protected abstract IEnumerable<XElement> PrintBody();

        private static string TerminalName {
            get { return ServiceFactory.Instance.LocalDevices.LocalTerminal.FriendlyName; }
        }

        private static string UserName {
            get {
                var session = ServiceFactory.Instance.Users.ActiveSession;
                return session == null ? PlastekLocalResources.ChequeUnknownUser : session.User.Name;
            }
        }

        [Transient]
        private readonly object mutex = new object();

        protected T Result { get { return result; } }
        internal virtual bool AutoPrint { get { return true; } }

        protected PlastekCheque() {}

        protected PlastekCheque(ICashRegister cashRegister) {
            this.cashRegister = cashRegister;
        }

        public void Print(IBaseOrder order) {
            foreach (Doc markup in GetMarkupList()) {
                Brarovo.Front.Common.Core.PrinterHelper.ContinueWithStandardPrintContinuation(PrintManager.PrintReceiptChequeForDefaultCashRegister(markup));
            }
        }

        private IEnumerable<Doc> GetMarkupList() {
            // Two documents are made only for a successful result whose subclass asks for a
            // signature; an error slip is always a single document.
            bool isDoubleCheque = result != null && HasSignature;
            object[] body = GetBody();
            if(body != null) return FinishPrint(body, isDoubleCheque);
            // An error whose details gave no terminal and login leaves the body null, so nothing
            // is printed instead of throwing.
            if(errorResult != null) return new List<Doc>();
            throw new BrarovoException("PlastekCheque is not completed");
        }

        protected object[] GetBody() {
            object[] body = null;
            // The success branch is checked first, so a stored result hides any error recorded
            // alongside it. The error branch prints errorResult.Message and needs both terminal
            // and login to be set.
            if(result != null) body = new object[] { BeginPrint(), PrintBody(), PrintPlastekInfo(), new F1(new Center(PlastekLocalResources.ChequeOperationCompleted))};
            else if(errorResult != null && plastekTerminal != null && plastekLogin != null) body = new object[] { BeginPrint(), errorResult.Message, PrintPlastekInfo(), new F1(new Center(PlastekLocalResources.ChequeOperationFailed)) };
            return body;
        }

        protected virtual IEnumerable<XElement> BeginPrint() {
            // This is an iterator method, so the clock is read when the sequence is enumerated,
            // not when GetBody calls it.
            DateTime currentTime = DateTime.Now;
            yield return new Left(string.Format(PlastekLocalResources.ChequeCashRegisterPattern, TerminalName));
            yield return new Left(string.Format(PlastekLocalResources.ChequeCashierPattern, UserName));
            // The time goes on the left and day.month.year on the right, both formatted with the
            // invariant culture so the layout does not follow the machine's locale.
            yield return new F1(new Pair(currentTime.ToString(DateToLeft, CultureInfo.InvariantCulture), currentTime.ToString(DateToRight, CultureInfo.InvariantCulture)));
            yield return new F1(new Center(OperationName));
        }

        protected Doc MakeDoc(object[] body, bool isDoubleCheque, bool isCopy) {
            string cafeHeader = ServiceFactory.Instance.Config.CafeSetup.Instance.BillHeader;
            Doc result = new Doc();
            result.Add(new Center(new Split(cafeHeader)), new Np());
            if(isCopy) result.Add(new Fill("-", new Center(PlastekLocalResources.ChequeCopy)));
            // printCount is read before FinishPrint increments it, so the second Print call shows
            // 1 here and the third shows 2.
            if(printCount > 0) result.Add(new Center(string.Format(PlastekLocalResources.ChequePrintRepeatPattern, printCount)));
            result.Add(body);
            // The signature block goes after the body, on the original and on the copy alike.
            if(isDoubleCheque) result.Add(PrintSignature());
            result.Add(" ");
            return result;
        }

        private IEnumerable<Doc> FinishPrint(object[] body, bool isDoubleCheque) {
            List<Doc> result = new List<Doc> { MakeDoc(body, isDoubleCheque, false) };
            // The copy reuses the same body array and also gets the signature; the counter rises
            // once per run, not once per document.
            if(isDoubleCheque) result.Add(MakeDoc(body, true, true));
            printCount++;
            return result;
        }

        private IEnumerable<XElement> PrintPlastekInfo() {
            yield return new Left(string.Format(PlastekLocalResources.ChequeInfoTerminalPattern, plastekTerminal));
            yield return new Left(string.Format(PlastekLocalResources.ChequeInfoLoginPattern, plastekLogin));
        }

        protected virtual IEnumerable<XElement> PrintSignature() {
            yield return new Np();
            yield return new Np();
            yield return new Line();
            yield return new Center(PlastekLocalResources.ChequeSignature);
        }

        public void TaskCompleted(T taskResult) {
            lock(mutex) {
                // The terminal id and login are copied out for PrintPlastekInfo; the lock keeps
                // these writes from interleaving with TaskFailed.
                result = taskResult;
                plastekTerminal = result.TerminalId;
                plastekLogin = result.Login;
            }
        }

        public void TaskFailed(AgentErrorResult taskResult) {
            lock(mutex) {
                errorResult = taskResult;
                string taskDetails = errorResult.Details;
                // Details carry the terminal id after '@' and the login after the next '|'. For
                // "abc@T01|admin", symbolIndex is 3, the '|' is at 7, the terminal becomes
                // Substring(4, 3) = "T01" and the login becomes "admin".
                int symbolIndex = taskDetails.IndexOf('@');
                // This requires at least two characters after '@'. If this check or the '|' search
                // fails, terminal and login keep their earlier values.
                if(taskDetails.Length > symbolIndex + 2) {
                    int terminalIdEndIndex = taskDetails.IndexOf('|', symbolIndex + 1);
                    if(terminalIdEndIndex >= 0) {
                        plastekTerminal = taskDetails.Substring(symbolIndex + 1, terminalIdEndIndex - symbolIndex - 1);
                        plastekLogin = taskDetails.Substring(terminalIdEndIndex + 1);
                    }
                }
            }
        }
    }
}
