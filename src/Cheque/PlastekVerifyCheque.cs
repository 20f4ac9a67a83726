/*
 * Builds the printed cheque for a Plastek verify result, comparing totals recorded by the terminal
 * (TransactionsSum) with those reported by the host (ItemsSum). After the activation, pay-in,
 * pay-out and void totals from both sides, it prints either a no-problems line or the nonzero
 * differences between the two, then lists each problem transaction from the terminal and each
 * problem item from the host. These lines follow the base report cheque's body. The cheque has no
 * signature and is not printed automatically.
 */
namespace Brarovo.CashServer.PaymentSystem.Plastek.Cheque {
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Linq;
    using Brarovo.CashServer.Data;
    using Brarovo.Common.Extensions;
    using Brarovo.Data;
    using Brarovo.Framework.Common.Print.Tags.Xml;

    using static Brarovo.Front.Localization.Resources.PlastekLocalResources;
    using static PlastekDriverHelper;

    /// <summary>
    /// Cheque for Plastek verifying.
    /// </summary>
    internal sealed class PlastekVerifyCheque : PlastekReportCheque<PlastekVerifyResult> {
        protected override bool HasSignature {
            get { return false; }
        }

        protected override string OperationName {
            get { return TaskVerify; }
        }

        internal override bool AutoPrint {
            get { return false; }
        }

        protected override IEnumerable<XElement> PrintBody() {
            // Each operation prints the terminal total first and the host total second, followed
            // by a page break.
            var body = new List<XElement> {
                new F1(new Center(ChequeCheckSums)),
                new Left(string.Format(ChequeActivationSumTerminalPattern, FormatSum(Result.TransactionsSum.ActivationSum.GetValueOrFakeDefault()))),
                new Left(string.Format(ChequeActivationSumHostPattern, FormatSum(Result.ItemsSum.ActivationSum.GetValueOrFakeDefault()))),
                new Left(string.Format(ChequePayInSumTerminalPattern, FormatSum(Result.TransactionsSum.PayInSum.GetValueOrFakeDefault()))),
                new Left(string.Format(ChequePayInSumHostPattern, FormatSum(Result.ItemsSum.PayInSum.GetValueOrFakeDefault()))),
                new Left(string.Format(ChequePayOutSumTerminalPattern, FormatSum(Result.TransactionsSum.PayOutSum.GetValueOrFakeDefault()))),
                new Left(string.Format(ChequePayOutSumHostPattern, FormatSum(Result.ItemsSum.PayOutSum.GetValueOrFakeDefault()))),
                new Left(string.Format(ChequeVoidSumTerminalPattern, FormatSum(Result.TransactionsSum.VoidSum.GetValueOrFakeDefault()))),
                new Left(string.Format(ChequeVoidSumHostPattern, FormatSum(Result.ItemsSum.VoidSum.GetValueOrFakeDefault()))),
                new Np()
            };

            // The no-problems line appears only when both problem lists are empty; otherwise the
            // differences section is printed even if every difference is zero.
            if (Result.ProblemTransactions.Count == 0 && Result.ProblemItems.Count == 0) {
                body.Add(new F1(new Center(ChequeNoProblems)));
            } else {
                // Differences equal to zero are skipped, so only operations whose totals disagree
                // get a line.
                var verifyProblemSum = PlastekVerifySumHelper.Subtract(Result.ItemsSum, Result.TransactionsSum);
                body.Add(new F1(new Center(ChequeProblems)));

                if (verifyProblemSum.ActivationSum.GetValueOrFakeDefault() != decimal.Zero) {
                    body.Add(new Left(string.Format(ChequeActivationProblemsPattern, FormatSum(verifyProblemSum.ActivationSum.GetValueOrFakeDefault()))));
                }

                if (verifyProblemSum.PayInSum.GetValueOrFakeDefault() != decimal.Zero) {
                    body.Add(new Left(string.Format(ChequePayInProblemsPattern, FormatSum(verifyProblemSum.PayInSum.GetValueOrFakeDefault()))));
                }

                if (verifyProblemSum.PayOutSum.GetValueOrFakeDefault() != decimal.Zero) {
                    body.Add(new Left(string.Format(ChequePayOutProblemsPattern, FormatSum(verifyProblemSum.PayOutSum.GetValueOrFakeDefault()))));
                }

                if (verifyProblemSum.VoidSum.GetValueOrFakeDefault() != decimal.Zero) {
                    body.Add(new Left(string.Format(ChequeVoidProblemsPattern, FormatSum(verifyProblemSum.VoidSum.GetValueOrFakeDefault()))));
                }

                body.Add(new Np());
            }

            // Terminal problems: date and type name, then card number with the Plastek transaction
            // id, and a sum line only for finance transaction types.
            if (Result.ProblemTransactions.Count > 0) {
                body.Add(new F1(new Center(ChequeTerminalProblems)));

                foreach (var transaction in Result.ProblemTransactions) {
                    body.Add(new Pair(transaction.Date.ToString(DateFormat), transaction.Type.GetFriendlyName()));
                    body.Add(new Left(transaction.PlastekCard.Number, " ", transaction.PlastekTransactionId.GetValueOrFakeDefault()));
                    
                    if (transaction.Type.IsFinanceTransaction()) {
                        body.Add(new Left(string.Format(ChequeSumPattern, FormatSum(transaction.Sum.GetValueOrFakeDefault()))));
                    }

                    body.Add(new Np());
                }
            }

            // Host problems: converted host time and operation name, card number with transaction
            // id, a sum only for sum operations, and the balance for every item.
            if (Result.ProblemItems.Count > 0) {
                body.Add(new F1(new Center(ChequeHostProblems)));

                foreach (var item in Result.ProblemItems) {
                    body.Add(new Pair(ConvertHostDate(item.OperationTime), GetOperationName(item.OperationType)));
                    body.Add(new Left(item.CardNumber, " ", item.TransactionId));

                    if (IsOperationSum(item.OperationType)) {
                        body.Add(new Left(string.Format(ChequeSumPattern, FormatSum(item.Sum.GetValueOrFakeDefault()))));
                    }

                    body.Add(new Left(string.Format(ChequeBalancePattern, FormatSum(item.Balance.GetValueOrFakeDefault()))));
                    body.Add(new Np());
                }
            }

            // The base cheque lines come first, then this body.
            return base.PrintBody().Concat(body);
        }
    }
}
