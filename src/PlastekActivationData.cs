using Brarovo.CashServer.Services.Data.Orders;
using Brarovo.CashServer.PaymentSystem.Plastek;

namespace Brarovo.CashServer.Plastek
{
    /// <summary>
    /// Extra activation data for a card
    /// </summary>
    public sealed class PlastekActivationData : PlastekOrderItemData
    {
        private PlastekActivationData() { }

        /// <summary>
        /// Conctructor for activation
        /// </summary>
        /// <param name="card"></param>
        public PlastekActivationData(PlastekCard card) : base(card)
        {
        }
    }
}
