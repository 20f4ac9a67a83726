using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

using log4net;

using Brarovo.CashServer.Agent;
using Brarovo.CashServer.Data;
using Brarovo.CashServer.Data.FrontEvents;
using Brarovo.CashServer.PaymentSystem.Plastek.Cheque;
using Brarovo.CashServer.Services.Data;
using Brarovo.Data;
using Brarovo.Front.Api.Data.Common;
using Brarovo.Framework;
using Brarovo.Framework.Common;
using PlastekLocalResources = Brarovo.Front.Localization.Resources.PlastekLocalResources;

namespace Brarovo.CashServer.PaymentSystem.Plastek
{
    /// <summary>
    /// Вспомогательный класс, выполняющий задачи в модуле автоматизации и печатающие чеки.
    /// </summary>
    internal static class PlastekDriverHelper
    {
        #region Fields

        /// <summary>
        /// The logger is keyed by PlastekDriver, so messages from this helper appear under the
        /// driver's logger name.
        /// </summary>
        private static readonly LogWrapper LogWrapper = new LogWrapper(typeof (PlastekDriver));

        /// <summary>
        /// Соответствие кодов операций CategoryCode им названиям.
        /// </summary>
        private static readonly IDictionary<int, string> OperationName = new Dictionary<int, string>
        {
            { 1, PlastekLocalResources.TaskActivateCard },
            { 2, PlastekLocalResources.TaskPayOut },
            { 3, PlastekLocalResources.TaskPayIn },
            { 4, PlastekLocalResources.TaskRemoveCard },
            { 5, PlastekLocalResources.TaskCardInfo },
            { 23, PlastekLocalResources.TaskLockCard },
            { 24, PlastekLocalResources.TaskReturn },
            { 25, PlastekLocalResources.TaskUnlockCard },
            { 26, PlastekLocalResources.TaskAdjustment },
            { 44, PlastekLocalResources.TaskCardReport },
            { 45, PlastekLocalResources.TaskBonus },
            { 46, PlastekLocalResources.TaskVoid },
            { 48, PlastekLocalResources.TaskReplaceCard },
            { 49, PlastekLocalResources.TaskReplacePin },
            { 51, PlastekLocalResources.TaskBonusReturn },
            { 52, PlastekLocalResources.TaskActivateReplacedCard },
            { 53, PlastekLocalResources.TaskAdjustmentPlus },
            { 54, PlastekLocalResources.TaskAdjustmentMinus },
            { 55, PlastekLocalResources.TaskBonusActivateCard },
            { 56, PlastekLocalResources.TaskBonusPayIn },
            { 64, PlastekLocalResources.TaskOpenSession },
            { 65, PlastekLocalResources.TaskCloseSession },
            { 73, PlastekLocalResources.TaskAuthorization },
            { 74, PlastekLocalResources.TaskVoidAuthorization },
            { 75, PlastekLocalResources.TaskAutoVoidAuthorization },
            { 76, PlastekLocalResources.TaskIncompleteAuthorization },
            { 77, PlastekLocalResources.TaskPayInOut },
            { 79, PlastekLocalResources.TaskActivatePayOut },
            { 80, PlastekLocalResources.TaskActivateBonus },
            { 81, PlastekLocalResources.TaskPayInBonus },
            { 82, PlastekLocalResources.TaskConfirmAuthorization }
        };

        /// <summary>
        /// Операции, не отменяющие транзакции.
        /// </summary>
        private static readonly HashSet<int> OperationSum = new HashSet<int>
        {
            1, 2, 3, 24, 45, 51, 53, 54, 55, 56, 77, 79, 80, 81
        };

        #endregion

        /// <summary>
        /// Формат даты/времени для Plastek
        /// </summary>
        public const string DateFormat = "yyyy-MM-dd HH:mm:ss";

        #region Properties

        private static ILog Log
        {
            get { return LogWrapper.Log; }
        }

        #endregion

        #region Methods

        #region Utilities

        /// <summary>
        /// Возвращает название операции по ее коду или сообщение "неизвестно", если код найти не удалось.
        /// </summary>
        /// <param name="operationType">Код операции.</param>
        /// <returns>Название операции.</returns>
        public static string GetOperationName(int operationType)
        {
            string resultName;
            // An unknown code never yields null. The localized pattern is formatted with the code,
            // so the number still reaches the cheque or log.
            return !OperationName.TryGetValue(operationType, out resultName)
                       ? string.Format(PlastekLocalResources.UnknownOperationPattern, operationType)
                       : resultName;
        }

        /// <summary>
        /// Возвращает флаг, операция с данным кодом является суммовой, 
        /// т.е не возвращающей транзакции и, соответственно не приводящей к возможности отмены.
        /// </summary>
        /// <param name="operationType">Код операции.</param>
        /// <returns>Флаг.</returns>
        public static bool IsOperationSum(int operationType)
        {
            // Codes missing from the set, including unknown ones, count as non-sum operations.
            // Adding a new sum operation requires listing its code here as well as in
            // OperationName.
            return OperationSum.Contains(operationType);
        }

        /// <summary>
        /// Форматирует сумму в денежный формат для печати в чеках
        /// </summary>
        /// <param name="sum">Сумма</param>
        /// <returns>Строка</returns>
        public static string FormatSum(decimal sum)
        {
            return Front.PrintTemplates.PrintUtils.FormatPrice(sum);
        }

        /// <summary>
        /// Парсит дату/время из строки в формате, возвращаемом модулем.
        /// </summary>
        /// <param name="hostDate">Строка с датой/временем.</param>
        /// <returns>Результат парсинга.</returns>
        public static DateTime? ParseHostDate(this string hostDate)
        {
            DateTime dateTime;
            // AssumeUniversal makes a string with no zone be read as UTC, and without
            // AdjustToUniversal the parsed value is then shifted to local time, so the result is
            // local. For example, at a local offset of +3 hours, "10:00:00" in the string becomes
            // 13:00:00. A null or badly formed string makes TryParseExact return false rather than
            // throw.
            if (!DateTime.TryParseExact(hostDate, DateFormat, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal,
                out dateTime))
            {
                // Failures are only logged here and reported as null. Callers decide whether to
                // fall back to the raw string.
                Log.Error("Parsing of Plastek time failed: " + (hostDate ?? "null"));
                return null;
            }
            return dateTime;
        }

        /// <summary>
        /// Конвертирует дату/время в формат, передаваемые модулю.
        /// </summary>
        /// <param name="localDate">Местные дата/время.</param>
        /// <returns>Результат конвертации.</returns>
        public static string ToHostDate(DateTime localDate)
        {
            // ToUniversalTime treats a value of Kind Unspecified as local and leaves a Utc value
            // unchanged. Callers should pass local or Utc times, never UTC marked Unspecified.
            return localDate.ToUniversalTime().ToString(DateFormat, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Преобразует дату/время из пояса UTC в строковом формате, принятом в Плейстек, в местное время в таком же формате.
        /// </summary>
        /// <param name="hostDate">Дата в поясе UTC.</param>
        /// <returns>Местное время.</returns>
        public static string ConvertHostDate(string hostDate)
        {
            // Null and empty strings are passed through without parsing, so they do not produce an
            // error in the log.
            if (string.IsNullOrEmpty(hostDate))
            {
                return hostDate;
            }
            var result = ParseHostDate(hostDate);
            // The parsed value is already local because of AssumeUniversal, so formatting it with
            // the same pattern gives local time. A string that cannot be parsed is returned
            // unchanged, so the caller always gets something printable.
            return result == null ? hostDate : result.Value.ToString(DateFormat, CultureInfo.InvariantCulture);
        }

        #endregion

        #region Tasks

        /// <summary>
        /// Выполняет задачу "Проверка транзакций".
        /// </summary>
        /// <returns>Чек.</returns>
        public static PlastekVerifyCheque VerifyTransactions()
        {
            var verifier = new PlastekVerifier();
            return verifier.VerifyTransactions();
        }

        /// <summary>
        /// Выполняет задачу "Активация бонуса".
        /// </summary>
        /// <param name="card">Карта.</param>
        /// <param name="price">Сумма операции.</param>
        public static AgentPostResult ActivateBonus(PlastekCard card, decimal price)
        {
            return ExecuteTaskAndPrintCheque(new PlastekActivateBonusTask {Card = card.ConvertTo(), Sum = price},
                new PlastekActivateBonusCheque(card.Number));
        }

        /// <summary>
        /// Открывает смену.
        /// </summary>
        /// <returns>Результат выполнения задачи.</returns>
        public static AgentPostResult OpenSession()
        {
            return ExecuteTaskAndPrintCheque(new PlastekOpenSessionTask(), new PlastekOpenSessionCheque());
        }

        /// <summary>
        /// Закрывает смену.
        /// </summary>
        /// <param name="shiftId">Идентификатор смены (AccountingDocumentId)</param>
        /// <returns>Результат выполнения задачи.</returns>
        public static AgentPostResult CloseSession(int shiftId)
        {
            return ExecuteTaskAndPrintCheque(new PlastekCloseSessionTask {ShiftId = shiftId}, new PlastekCloseSessionCheque());
        }

        /// <summary>
        /// Выполняет задачу "Списание бонуса".
        /// </summary>
        /// <param name="card">Карта.</param>
        /// <param name="sum">Сумма операции.</param>
        /// <returns>Результат выполнения задачи.</returns>
        public static AgentPostResult PayInBonus(PlastekCard card, decimal sum)
        {
            return ExecuteTaskAndPrintCheque(new PlastekPayInBonusTask {Card = card.ConvertTo(), Sum = sum},
                new PlastekPayInBonusCheque(card.Number));
        }

        /// <summary>
        /// Выполняет задачу "Авторизация".
        /// </summary>
        /// <param name="card">Карта.</param>
        /// <param name="sum">Сумма операции.</param>
        /// <returns>Результат выполнения задачи.</returns>
        public static AgentPostResult AuthorizeBonus(PlastekCard card, decimal sum)
        {
            // The same amount is sent as both Sum and SumAdd, and the cheque receives the same
            // pair, so the printed amounts always match what was sent.
            return ExecuteTaskAndPrintCheque(new PlastekAuthorizationTask {CardNumber = card.Number, Sum = sum, SumAdd = sum},
                new PlastekAuthorizationCheque(card.Number, sum, sum, null));
        }

        /// <summary>
        /// Отменяет операцию авторизации.
        /// </summary>
        /// <param name="card">Карта.</param>
        /// <param name="voidedAuthId">Идентификатор операции сторнируемой транзакции.</param>
        /// <returns>Результат выполнения задачи.</returns>
        internal static AgentPostResult VoidAuthorizeBonus(PlastekCard card, int voidedAuthId)
        {
            // The type argument is explicit because a null cheque gives nothing to infer T from.
            // No cheque is filled or printed for this operation.
            return ExecuteTaskAndPrintCheque<PlastekTaskResult>(new PlastekVoidAuthorizationTask
            {
                CardNumber = card.Number,
                AuthId = voidedAuthId
            }, null);
        }

        /// <summary>
        /// Отменяет транзакцию.
        /// </summary>
        /// <param name="card">Карта.</param>
        /// <param name="voidedTransactionId">Идентификатор сторнируемой транзакции.</param>
        /// <returns>Результат выполнения задачи.</returns>
        public static AgentPostResult VoidTransaction(PlastekCard card, int voidedTransactionId)
        {
            var result = ExecuteTaskAndPrintCheque(new PlastekVoidTransactionTask
            {
                Card = card.ConvertTo(),
                VoidedTransactionId = voidedTransactionId,
            }, new PlastekVoidTransactionCheque(card.Number, null));
            if (result.Success)
            {
                // On success the agent result is cast to the void-specific type to read the
                // operation time and ids. Any other success type would throw here.
                var transactionResult = (PlastekVoidTransactionResult) result;
                // The cheque has already been handled inside ExecuteTaskAndPrintCheque, so the
                // front event is fired after printing. The host time is converted to local time
                // for display.
                FrontEventsHelper.FireCancelLastPlastekOperation(string.Format(PlastekLocalResources.CancelLastPlastekOperationSuccessFormat,
                    voidedTransactionId, card.Number,
                    ConvertHostDate(transactionResult.OperationTime), transactionResult.TransactionId, transactionResult.TerminalId,
                    transactionResult.Login), true);
            }
            else
            {
                // On failure the event carries the agent's message and the success flag false.
                FrontEventsHelper.FireCancelLastPlastekOperation(string.Format(PlastekLocalResources.CancelLastPlastekOperationFailedFormat,
                    voidedTransactionId, card.Number,
                    result.Message), false);
            }
            return result;
        }

        /// <summary>
        /// Выполняет частичный возврат.
        /// </summary>
        /// <param name="card">Карта.</param>
        /// <param name="returnedTransactionId">Идентификатор возвращаемой операции.</param>
        /// <param name="cheque">Чек.</param>
        /// <param name="sum">Сумма операции.</param>
        /// <returns>Результат выполнения задачи.</returns>
        public static AgentPostResult ReturnTransaction(PlastekCard card, int returnedTransactionId,
            PlastekReturnTransactionCheque cheque, decimal sum)
        {
            // The cheque comes from the caller. If it is null the task still runs but nothing is
            // filled or printed.
            var result = ExecuteTaskAndPrintCheque(new PlastekReturnPaymentTask
            {
                Card = card.ConvertTo(),
                ReturnedTransactionId = returnedTransactionId,
                Sum = sum
            }, cheque);
            if (result.Success)
            {
                // This uses the same cancel-last-operation event and message formats as
                // VoidTransaction, so the front shows a partial return the same way as a void.
                var transactionResult = (PlastekReturnPaymentResult) result;
                FrontEventsHelper.FireCancelLastPlastekOperation(string.Format(PlastekLocalResources.CancelLastPlastekOperationSuccessFormat,
                    returnedTransactionId,
                    card.Number,
                    ConvertHostDate(transactionResult.OperationTime), transactionResult.TransactionId, transactionResult.TerminalId,
                    transactionResult.Login), true);
            }
            else
            {
                FrontEventsHelper.FireCancelLastPlastekOperation(string.Format(PlastekLocalResources.CancelLastPlastekOperationFailedFormat,
                    returnedTransactionId,
                    card.Number,
                    result.Message), false);
            }
            return result;
        }

        /// <summary>
        /// Выполняет задачу "Блокировка карты".
        /// </summary>
        /// <param name="card">Карта.</param>
        public static AgentPostResult LockCard(PlastekCard card)
        {
            return ExecuteTaskAndPrintCheque(new PlastekLockCardTask {Card = card.ConvertTo()}, new PlastekLockCardCheque(card.Number));
        }

        /// <summary>
        /// Выполняет задачу "Разблокирование карты".
        /// </summary>
        /// <param name="card">Карта.</param>
        public static void UnlockCard(PlastekCard card)
        {
            // The result is discarded. A failure is visible only through the cheque.
            ExecuteTaskAndPrintCheque(new PlastekUnlockCardTask {Card = card.ConvertTo()}, new PlastekUnlockCardCheque(card.Number));
        }

        /// <summary>
        /// Выполняет задачу "Информация о карте".
        /// </summary>
        /// <param name="card">Карта</param>
        public static void GetCardInfo(PlastekCard card)
        {
            ExecuteTaskAndPrintCheque(new PlastekCardInfoTask {Card = card.ConvertTo()}, new PlastekCardInfoCheque(card.Number));
        }

        /// <summary>
        /// Выполняет задачу "Информация о карте" без печати чека.
        /// </summary>
        /// <param name="card">Карта.</param>
        /// <returns>Результат выполнения задачи.</returns>
        public static AgentPostResult GetCardInfoSilent(PlastekCard card)
        {
            // This goes straight to the agent with the same setup as other tasks but no cheque, so
            // nothing is printed.
            return AgentWrapper.Instance.ExecuteTask(SetupTask(new PlastekCardInfoTask {Card = card.ConvertTo()}));
        }

        /// <summary>
        /// Выполняет задачу "Замена карты".
        /// </summary>
        /// <param name="cardNumber">Номер старой карты.</param>
        /// <param name="newCard">Новая карта.</param>
        public static void ReplaceCard(string cardNumber, PlastekCard newCard)
        {
            ExecuteTaskAndPrintCheque(new PlastekReplaceCardTask {CardNumber = cardNumber, NewCard = newCard.ConvertTo()},
                new PlastekReplaceCardCheque(newCard.Number));
        }

        /// <summary>
        /// Выполняет задачу "Отчет по операциям".
        /// </summary>
        /// <param name="startTime">Дата и время начала отчета.</param>
        /// <param name="endTime">Дата и время конца отчета.</param>
        public static AgentPostResult GetOperationsReportResult(string startTime, string endTime)
        {
            // The raw agent result is returned without a cheque, unlike GetOperationsReport.
            return AgentWrapper.Instance.ExecuteTask(SetupTask(new PlastekOperationsReportTask {StartTime = startTime, EndTime = endTime}));
        }

        /// <summary>
        /// Выполняет задачу "Отчет по операциям".
        /// </summary>
        /// <param name="startTime">Дата и время начала смены.</param>
        /// <param name="endTime">Дата и время конца смены.</param>
        /// <returns>Чек с результатом выполнения задачи.</returns>
        public static ICheque GetOperationsReport(string startTime, string endTime)
        {
            var cheque = new PlastekOperationsReportCheque();
            // The return value is ignored. The cheque is returned filled by either TaskCompleted
            // or TaskFailed, so callers can print it again or inspect it.
            ExecuteTaskAndPrintCheque(new PlastekOperationsReportTask {StartTime = startTime, EndTime = endTime}, cheque);
            return cheque;
        }

        /// <summary>
        /// Выполняет задачу "Сводный отчет".
        /// </summary>
        /// <param name="startTime">Дата и время начала смены.</param>
        /// <param name="endTime">Дата и время конца смены.</param>
        /// <returns>Чек с результатом выполнения задачи.</returns>
        public static ICheque GetSummaryReport(string startTime, string endTime)
        {
            var cheque = new PlastekSummaryReportCheque();
            ExecuteTaskAndPrintCheque(new PlastekSummaryReportTask {StartTime = startTime, EndTime = endTime}, cheque);
            return cheque;
        }

        /// <summary>
        /// Выполняет задачу "Отчет по карте".
        /// </summary>
        /// <param name="card">Карта.</param>
        /// <param name="startTime">Дата и время начала смены.</param>
        /// <param name="endTime">Дата и время конца смены.</param>
        /// <returns>Чек с результатом выполнения задачи.</returns>
        public static ICheque GetCardReport(PlastekCard card, string startTime, string endTime)
        {
            var cheque = new PlastekCardReportCheque(card.Number);
            ExecuteTaskAndPrintCheque(new PlastekCardReportTask {CardNumber = card.Number, StartTime = startTime, EndTime = endTime},
                cheque);
            return cheque;
        }

        /// <summary>
        /// Выполняет задачу и печатает соответствующий ей чек.
        /// </summary>
        /// <typeparam name="T">Тип данных, возвращаемых задачей.</typeparam>
        /// <param name="task">Задача.</param>
        /// <param name="cheque">Чек.</param>
        /// <returns>Данные, возвращаемые задачей.</returns>
        public static AgentPostResult ExecuteTaskAndPrintCheque<T>(PlastekTask task, PlastekCheque<T> cheque)
            where T : PlastekTaskResult
        {
            // The null check comes before SetupTask, which would otherwise fail on task.Id with a
            // less clear exception.
            if (task == null)
            {
                throw new ArgumentNullException("task");
            }
            // SetupTask mutates the task passed in. Executing the same task object twice gives it
            // a new Id each time.
            var result = AgentWrapper.Instance.ExecuteTask(SetupTask(task));
            if (cheque != null)
            {
                if (result.Success)
                {
                    // A successful result is cast to the cheque's result type, so the task and
                    // cheque types must match or this throws InvalidCastException. A failed result
                    // is likewise expected to be an AgentErrorResult.
                    cheque.TaskCompleted((T)result);
                }
                else
                {
                    cheque.TaskFailed((AgentErrorResult)result);
                }
                // With AutoPrint off, the cheque is only filled with the result and the caller
                // must print it.
                if (cheque.AutoPrint)
                {
                    cheque.Print(null);
                }
            }
            return result;
        }
        
        /// <summary>
        /// This runs before every task is sent. It stamps a fresh Guid and the current terminal
        /// settings and device id from the configuration manager, so the values are read at send
        /// time, not when the task was built.
        /// </summary>
        private static PlastekTask SetupTask(PlastekTask task)
        {
            task.Id = Guid.NewGuid();
            task.TerminalSettings = PlastekConfigurationManager.Instance.Settings;
            task.DeviceId = PlastekConfigurationManager.Instance.Device.Id;
            return task;
        }

        #endregion

        #endregion
    }
}
