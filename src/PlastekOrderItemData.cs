using Brarovo.CashServer.PaymentSystem.Plastek;
using Brarovo.CashServer.Services.Data.Orders;

namespace Brarovo.CashServer.Plastek
{
    /// <summary>
    /// Extra data for a card
    /// </summary>
    public abstract class PlastekOrderItemData : IServiceOrderItemData
    {
        private readonly PlastekCard card;

        /// <summary>
        /// Conctructor for serialize
        /// </summary>
        protected PlastekOrderItemData() { }

        /// <summary>
        /// Conctructor for descendants
        /// </summary>
        /// <param name="card"></param>
        protected PlastekOrderItemData(PlastekCard card)
        {
            this.card = card;
        }

        /// <summary>
        /// Card
        /// </summary>
        public PlastekCard Card { get { return card; } }

        /// <summary>
        /// Cloning itself
        /// </summary>
        /// <returns>Copy data</returns>
        public IServiceOrderItemData Clone()
        {
            return this;
        }
    }
}
