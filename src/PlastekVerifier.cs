/*
 * Reconciles this terminal's queued Plastek card transactions against the processor's operations
 * report and turns the outcome into a verification cheque. VerifyTransactions loads the queue and
 * splits it into already verified transactions and unverified finance transactions, both keyed by
 * transaction id. It totals the unverified ones and requests the report for the queue's date span.
 * ReportCompleted then matches report lines to local transactions, marks the unverified set
 * verified on the server and hands the sums and mismatches to the cheque. Every outcome, success
 * or failure, ends in the cheque, which is printed at once when it is set to auto-print.
 */
namespace Brarovo.CashServer.PaymentSystem.Plastek
{
	using System;
	using System.Collections.Generic;
	using System.Linq;

	using Brarovo.CashServer.Data;
	using Brarovo.CashServer.PaymentSystem.Plastek.Cheque;
	using Brarovo.Common.Extensions;
	using Brarovo.Data;
	using Brarovo.Framework.Common.XmlSerialization.DeserializationContexts;
	using Brarovo.Front.Localization.Resources;

	internal sealed class PlastekVerifier
	{
		/// <summary>
		/// Maps local transaction types to the operation codes the report uses. ReturnSalesDocument
		/// and CancelOrder both map to 46, so a report line with code 46 can match either kind of
		/// local transaction. Order maps to 25, which is not in FinanceOperations, so report lines
		/// with that code are skipped before matching.
		/// </summary>
		private static readonly Dictionary<CardTransactionType, int> TransactionTypes = new Dictionary<CardTransactionType, int>
		                                                                               {
		                                                                               	{ CardTransactionType.Add, 1 },
		                                                                               	{ CardTransactionType.Remove, 2 },
		                                                                               	{ CardTransactionType.InitializeBalance, 3 },
		                                                                               	{ CardTransactionType.UtilizationSum, 23 },
		                                                                               	{ CardTransactionType.ReturnSalesDocument, 46 },
		                                                                               	{ CardTransactionType.Order, 25 },
		                                                                               	{ CardTransactionType.CancelOrder, 46 },
		                                                                               	{ CardTransactionType.DisbursementCounterpartyAccount, 73 },
		                                                                               	{ CardTransactionType.MoneyTransferBetweenPersonalAccounts, 74 }
		                                                                               };

		/// <summary>
		/// Report operation codes kept for reconciliation; lines with any other code are skipped.
		/// Code 24 is rewritten to 46 before this check. Codes 53 and 54 pass the check but have no
		/// case in the sum helper and no value in TransactionTypes, so such lines end up as problem
		/// items or are ignored.
		/// </summary>
		private static readonly HashSet<int> FinanceOperations = new HashSet<int>
		                                                         {
		                                                         	1,
		                                                         	2,
		                                                         	3,
		                                                         	24,
		                                                         	46,
		                                                         	53,
		                                                         	54
		                                                         };

		private string plastekStartTime, plastekEndTime;

		/// <summary>
		/// Transactions already flagged as verified, keyed by transaction id; report lines for them
		/// are ignored rather than reported as extra.
		/// </summary>
		private Dictionary<int, PlastekCardTransaction> lastVerified =
			new Dictionary<int, PlastekCardTransaction>();

		/// <summary>
		/// Unverified finance transactions keyed by transaction id; report lines are matched
		/// against this set, and the whole set is marked verified afterwards.
		/// </summary>
		private Dictionary<int, PlastekCardTransaction> notVerifiedTransactionsDictionary =
			new Dictionary<int, PlastekCardTransaction>();

		/// <summary>
		/// Totals of the local unverified transactions. They are never reset, so a second
		/// VerifyTransactions call on the same instance adds onto the first.
		/// </summary>
		private readonly PlastekVerifySum transactionsSum = PlastekVerifySumHelper.GetEmpty();

		/// <summary>
		/// Totals of the report lines counted in reconciliation: those matching an unverified
		/// transaction and those with no local counterpart.
		/// </summary>
		private readonly PlastekVerifySum itemsSum = PlastekVerifySumHelper.GetEmpty();

		private readonly PlastekVerifyCheque cheque = new PlastekVerifyCheque();

		public PlastekVerifyCheque VerifyTransactions()
		{
			// Transactions whose OperationTime cannot be parsed are dropped here, so they take
			// part in neither the date span nor the matching.
			var queuedTransactions =
				GetPlastekTransactions()
					.Select(t => new { tran = t, date = PlastekDriverHelper.ParseHostDate(t.OperationTime) })
					.Where(t => t.date != null)
					.ToList();

			if (queuedTransactions.Count == 0)
			{
				// NOTE. There are no dated transactions so we cannot verify
				var errorResult = new AgentErrorResult
				                  {
				                  	Success = false,
				                  	Message = PlastekLocalResources.NoUnverifiedTransactions,
				                  	Details =
				                  		string.Format(PlastekLocalResources.NoUnverifiedTransactionsPattern,
				                  		              PlastekConfigurationManager.Instance.Settings.TerminalId)
				                  };
				cheque.TaskFailed(errorResult);
				AutoPrintCheque();
				return cheque;
			}

			var minDate = queuedTransactions.Min(t => t.date.Value);
			var maxDate = queuedTransactions.Max(t => t.date.Value);

			// ToDictionary throws if two queued transactions share a TransactionId.
			lastVerified =
				queuedTransactions.Where(t => t.tran.Verified)
				                  .ToDictionary(t => t.tran.TransactionId, t => t.tran);

			notVerifiedTransactionsDictionary =
				queuedTransactions
					// Notice only finance transactions can be verified
					.Where(t => !t.tran.Verified && CardTransactionTypeHelper.IsFinanceTransaction(t.tran.Type))
					.ToDictionary(t => t.tran.TransactionId, t => t.tran);

			notVerifiedTransactionsDictionary.ForEach(t => transactionsSum.Add(t.Value));

			plastekStartTime = PlastekDriverHelper.ToHostDate(minDate);
			// The end bound is one second past the latest transaction time; for example, a latest
			// time of 12:00:05 gives an end of 12:00:06.
			plastekEndTime = PlastekDriverHelper.ToHostDate(maxDate.AddSeconds(1));

			// The report result goes straight to ReportCallback, which fills the cheque before it
			// is returned below.
			ReportCallback(PlastekDriverHelper.GetOperationsReportResult(plastekStartTime, plastekEndTime));

			return cheque;
		}

		private static IEnumerable<PlastekCardTransaction> GetPlastekTransactions()
		{
			// The yield loop makes this method lazy, so this synchronous service call runs only
			// when the sequence is enumerated.
			string terminalId = PlastekMapping.Instance.GetCurrentPointOfSaleSettings().TerminalId;
			ICollection<Brarovo.Data.PlastekCardTransaction> transactions =
				ServiceClientFactory.FrontUpdateService.GetPlastekTransactionsForVerify(terminalId)
				                    .CallSync(new DeserializationContext());

			IDeserializationContext entitiesCache =
				new DeserializationContext(CashServer.Services.ServiceFactory.Instance.EntitiesManager, false,
				                           false);

			foreach (Brarovo.Data.PlastekCardTransaction tran in transactions)
			{
				yield return new PlastekCardTransaction(tran, entitiesCache);
			}
		}

		private void AutoPrintCheque()
		{
			if (cheque.AutoPrint)
			{
				cheque.Print(null);
			}
		}

		/// <summary>
		/// Dispatching on Success relies on a successful result being a
		/// PlastekOperationsReportResult and a failed one being an AgentErrorResult; any other type
		/// makes the cast throw.
		/// </summary>
		private void ReportCallback(AgentPostResult result)
		{
			if (result.Success)
			{
				ReportCompleted((PlastekOperationsReportResult)result);
			}
			else
			{
				ReportFailed((AgentErrorResult)result);
			}
		}

		/// <summary>
		/// Walks the report once, sorting each kept line either into the verified transaction ids
		/// or into the problem items. Local transactions whose id is never verified become problem
		/// transactions.
		/// </summary>
		private void ReportCompleted(PlastekOperationsReportResult result)
		{
			var verified = new HashSet<int>();
			var notVerified = new List<PlastekCardTransaction>();
			var items = new List<PlastekOperationsReportItem>();

			foreach (var reportItem in result.Report)
			{
				var item = reportItem;
				if (item.OperationType == 24)
				{
					item.OperationType = TransactionTypes[CardTransactionType.ReturnSalesDocument];
				}

				if (!FinanceOperations.Contains(item.OperationType))
				{
					continue;
				}

				PlastekCardTransaction transaction;

				// NOTE. Возвращается сумма с минусом, для проверки даты необходимо привести ее к положительной.
				if (item.OperationType == TransactionTypes[CardTransactionType.ReturnSalesDocument])
				{
					// A return's sum comes from the transaction it refers to by
					// SecondTransactionId. The local unverified transaction is tried first, then
					// the report line with that id; if neither is found, the sum stays 0.
					decimal sum = 0;
					PlastekCardTransaction vostroTran;
					if (!notVerifiedTransactionsDictionary.TryGetValue(item.SecondTransactionId, out vostroTran))
					{
						var sndItem =
							result.Report.FirstOrDefault(t => t.TransactionId == item.SecondTransactionId);
						if (sndItem != null)
						{
							sum = sndItem.Sum.GetValueOrFakeDefault();
						}
					}
					else
					{
						sum = vostroTran.Sum.Value;
					}
					item = new PlastekOperationsReportItem(item.TransactionId, item.OperationTime,
					                                       item.CardNumber, item.CardType, item.OperationType,
					                                       item.OperationName, sum, item.Balance.GetValueOrFakeDefault(),
					                                       item.SecondTransactionId);
				}

				if (notVerifiedTransactionsDictionary.TryGetValue(item.TransactionId, out transaction))
				{
					itemsSum.Add(item);

					int type;

					// A line verifies its transaction only if code, card number and sum all agree.
					// For example, a local Add of 100 on card X matches a line with code 1, card X
					// and sum 100. A sum of 99 instead turns the line into a problem item and
					// leaves the transaction among the problem transactions.
					if (TransactionTypes.TryGetValue(transaction.Type, out type) &&
					    item.OperationType == type &&
					    transaction.Card.Number.Equals(item.CardNumber) &&
					    // ReSharper disable once PossibleInvalidOperationException
					    transaction.Sum.Value == item.Sum.GetValueOrFakeDefault())
					{
						verified.Add(transaction.TransactionId);
					}
					else
					{
						items.Add(item);
					}
				}
				else if (!lastVerified.ContainsKey(item.TransactionId))
				{
					// Lines with no local counterpart that were not verified earlier are counted
					// and reported as extra; lines belonging to already verified transactions are
					// skipped entirely.
					itemsSum.Add(item);
					items.Add(item);
				}
			}

			notVerified.AddRange(
				notVerifiedTransactionsDictionary.Where(e => !verified.Contains(e.Key)).Select(e => e.Value));

			// Every transaction in the unverified set is marked verified on the server, matched or
			// not. Mismatched ones are still carried in the result as problem transactions.
			MarkTransactionsVerified();
			IList<Brarovo.Data.PlastekCardTransaction> problemTransactions = notVerified.Select(t => t.ConvertTo()).ToList();

			var verifyResult =
				new PlastekVerifyResult
				{
					StartTime = plastekStartTime,
					EndTime = plastekEndTime,
					TransactionsSum = transactionsSum,
					ItemsSum = itemsSum,
					MerchantId = result.MerchantId,
					LocationId = result.LocationId,
					TerminalId = result.TerminalId,
					Login = result.Login
				};
			verifyResult.ProblemTransactions.AddRange(problemTransactions);
			verifyResult.ProblemItems.AddRange(items);
			cheque.TaskCompleted(verifyResult);
			AutoPrintCheque();
		}

		private void MarkTransactionsVerified()
		{
			// Uses each transaction's Id, not the TransactionId that keys the dictionary.
			var transIds = notVerifiedTransactionsDictionary.Values.Select(transaction => transaction.Id).ToList();
			ServiceClientFactory.FrontUpdateService.MarkCardTransactionsVerified(transIds).CallSync();
		}

		private void ReportFailed(AgentErrorResult result)
		{
			cheque.TaskFailed(result);
			AutoPrintCheque();
		}
	}

	internal static class PlastekVerifySumHelper
	{
		public static PlastekVerifySum GetEmpty()
		{
			// As Subtract shows, the constructor arguments are pay-out, pay-in, activation and
			// void, in that order.
			return new PlastekVerifySum(new decimal?(0), new decimal?(0), new decimal?(0), new decimal?(0));
		}

		/// <summary>
		/// Folds a local transaction into one sum by type: Add goes to activation, Remove to
		/// pay-out, InitializeBalance to pay-in, and sales returns and order cancellations to void.
		/// A null sum or any other type leaves the sums unchanged.
		/// </summary>
		public static void Add(this PlastekVerifySum self, PlastekCardTransaction transaction)
		{
			if (transaction.Sum == null)
			{
				return;
			}

			switch (transaction.Type)
			{
				case CardTransactionType.Add:
					self.ActivationSum = self.ActivationSum.GetValueOrFakeDefault() + transaction.Sum.Value;
					break;
				case CardTransactionType.Remove:
					self.PayOutSum = self.PayOutSum.GetValueOrFakeDefault() + transaction.Sum.Value;
					break;
				case CardTransactionType.InitializeBalance:
					self.PayInSum = self.PayInSum.GetValueOrFakeDefault() + transaction.Sum.Value;
					break;
				case CardTransactionType.ReturnSalesDocument:
					self.VoidSum = self.VoidSum.GetValueOrFakeDefault() + transaction.Sum.Value;
					break;
				case CardTransactionType.CancelOrder:
					self.VoidSum = self.VoidSum.GetValueOrFakeDefault() + transaction.Sum.Value;
					break;
			}
		}

		/// <summary>
		/// Report-side counterpart keyed by operation codes 1, 2, 3 and 46, the same codes
		/// TransactionTypes gives those local types; lines with any other code add nothing.
		/// </summary>
		public static void Add(this PlastekVerifySum self, PlastekOperationsReportItem item)
		{
			switch (item.OperationType)
			{
				case 1:
					// NOTE. Sum of sales document can't be 0 so it is normal to use GetValueOrFakeDefault to handle incorectly formatted Plastek records.   
					self.ActivationSum = self.ActivationSum.GetValueOrFakeDefault() + item.Sum.GetValueOrFakeDefault();
					break;
				case 2:
					self.PayOutSum = self.PayOutSum.GetValueOrFakeDefault() + item.Sum.GetValueOrFakeDefault();
					break;
				case 3:
					self.PayInSum = self.PayInSum.GetValueOrFakeDefault() + item.Sum.GetValueOrFakeDefault();
					break;
				case 46:
					self.VoidSum = self.VoidSum.GetValueOrFakeDefault() + item.Sum.GetValueOrFakeDefault();
					break;
			}
		}

		/// <summary>
		/// Returns a new sum holding the field-by-field differences and leaves both inputs
		/// unchanged; for example, a pay-out of 150 minus 100 gives 50.
		/// </summary>
		public static PlastekVerifySum Subtract(this PlastekVerifySum self, PlastekVerifySum sum)
		{
			return new PlastekVerifySum(self.PayOutSum.GetValueOrFakeDefault() - sum.PayOutSum.GetValueOrFakeDefault(),
			                            self.PayInSum.GetValueOrFakeDefault() - sum.PayInSum.GetValueOrFakeDefault(),
			                            self.ActivationSum.GetValueOrFakeDefault() -
			                            sum.ActivationSum.GetValueOrFakeDefault(),
			                            self.VoidSum.GetValueOrFakeDefault() - sum.VoidSum.GetValueOrFakeDefault());
		}
	}
}
