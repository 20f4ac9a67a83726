/*
 * Records one Plastek card transaction as a synchronized front entity. The full constructor
 * creates it locally with the date, payment system, type, session, sum, card and terminal.
 * SetCompleted then fills in the Plastek operation time and id, and ConvertTo turns it into the
 * data form. The constructor that takes server data rebuilds the entity under the same Id. It
 * leaves PaymentSystem unset and keeps only the card number.
 */
using System;
using Brarovo.CashServer.Data.Entities;
using Brarovo.CashServer.Services.Data;
using Brarovo.Data;
using Brarovo.Framework.Common.XmlSerialization.DeserializationContexts;

namespace Brarovo.CashServer.PaymentSystem.Plastek
{
    /// <summary>
    /// Транзакция по карте Plastek.
    /// </summary>
    [FrontRootEntity]
    public sealed class PlastekCardTransaction : SynchronizedFrontEntity
    {
        /// <summary>
        /// Being private, this constructor leaves outside code only the two constructors below.
        /// </summary>
        private PlastekCardTransaction() { }

        public PlastekCardTransaction(DateTime date, IPaymentSystem paymentSystem, CardTransactionType type, Guid? sessionId, decimal sum, PlastekCard card, string terminalId)
        {
            Date = date;
            PaymentSystem = paymentSystem;
            Type = type;
            SessionId = sessionId;
            Sum = sum;
            Card = card;
            TerminalId = terminalId;
        }

        /// <summary>
        /// Транзакция, полученная с сервера.
        /// </summary>
        public PlastekCardTransaction(Brarovo.Data.PlastekCardTransaction transaction, IDeserializationContext context)
            : base(transaction.Id)
        {
            Date = transaction.Date;
            Type = transaction.Type;
            SessionId = transaction.SessionId;
            Sum = transaction.Sum;
            // Only the number is carried over, so the rebuilt card has a null Pin and
            // IsCardByNumber is true.
            Card = new PlastekCard(transaction.PlastekCard.Number);
            TerminalId = transaction.TerminalId;
            // A missing Plastek id becomes 0, the same value TransactionId holds before
            // SetCompleted is called.
            TransactionId = transaction.PlastekTransactionId.GetValueOrDefault();
            OperationTime = transaction.OperationTime;
            Verified = transaction.Verified;
        }

        public DateTime Date { get; private set; }

        public IPaymentSystem PaymentSystem { get; private set; }

        public CardTransactionType Type { get; set; }

        public Guid? SessionId { get; private set; }

        /// <summary>
        /// This is nullable although the local constructor always supplies a value; only data from
        /// the server can leave it null.
        /// </summary>
        public decimal? Sum { get; private set; }

        public PlastekCard Card { get; private set; }

        public string TerminalId { get; private set; }

        /// <summary>
        /// Идентификатор транзакции в Plastek.
        /// </summary>
        public int TransactionId { get; private set; }

        /// <summary>
        /// Время операции в Plastek (UTC, в формате Plastek).
        /// </summary>
        public string OperationTime { get; private set; }

        public bool Verified { get; private set; }

        /// <summary>
        /// Отмечает транзакцию выполненной в Plastek.
        /// </summary>
        public void SetCompleted(string operationTime, int transactionId)
        {
            // Only the time and id change here; Verified keeps the value it already had.
            OperationTime = operationTime;
            TransactionId = transactionId;
        }

        public Brarovo.Data.PlastekCardTransaction ConvertTo()
        {
            // Card.ConvertTo is called unconditionally, so Card must not be null; a transaction
            // that was never completed is sent with PlastekTransactionId 0.
            return new Brarovo.Data.PlastekCardTransaction
            {
                Id = Id,
                Date = Date,
                Type = Type,
                SessionId = SessionId,
                Sum = Sum,
                PlastekCard = Card.ConvertTo(),
                TerminalId = TerminalId,
                PlastekTransactionId = TransactionId,
                OperationTime = OperationTime,
                Verified = Verified
            };
        }
    }
}
