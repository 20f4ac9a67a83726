/*
 * Receipt for aborting a card transaction. It inherits all printing from the void-transaction
 * receipt and overrides only the operation title and the signature flag.
 */
using Brarovo.CashServer.Services.Data;
using Brarovo.Front.Localization.Resources;

namespace Brarovo.CashServer.PaymentSystem.Plastek.Cheque
{
    /// <summary>
    /// Чек прерывания транзакции.
    /// </summary>
    internal sealed class PlastekAbortTransactionCheque : PlastekVoidTransactionCheque
    {
        /// <summary>
        /// Always false, so this receipt declares no signature to the base printing logic.
        /// </summary>
        protected override bool HasSignature
        {
            get { return false; }
        }

        protected override string OperationName
        {
            get { return PlastekLocalResources.TaskAbort; }
        }

        /// <summary>
        /// .ctor.
        /// </summary>
        public PlastekAbortTransactionCheque()
        { }

        /// <summary>
        /// .ctor.
        /// </summary>
        /// <param name="cardNumber">Номер карты.</param>
        /// <param name="register">Касса.</param>
        public PlastekAbortTransactionCheque(string cardNumber, ICashRegister register)
            : base(cardNumber, register)
        { }
    }
}
