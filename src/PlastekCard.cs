using Brarovo.Common.Extensions;
using Brarovo.Framework.Common.CardProcessor;

namespace Brarovo.CashServer.PaymentSystem.Plastek
{
    /// <summary>
    /// Карта Plastek: номер, а для прокатанной карты ещё диапазон и трейлер, из которых состоит её PIN.
    /// </summary>
    public sealed class PlastekCard : ICardInfo
    {
        private readonly string number;
        private readonly string range;
        private readonly int? trailer;

        /// <summary>
        /// Карта, введённая по номеру.
        /// </summary>
        public PlastekCard(string number)
        {
            this.number = number;
        }

        /// <summary>
        /// Прокатанная карта.
        /// </summary>
        public PlastekCard(string number, string range, int trailer)
        {
            this.number = number;
            this.range = range;
            this.trailer = trailer;
        }

        public string Number { get { return number; } }

        public string Range { get { return range; } }

        public int? Trailer { get { return trailer; } }

        /// <summary>
        /// PIN прокатанной карты (диапазон и трейлер); у карты, введённой по номеру, его нет.
        /// </summary>
        public string Pin
        {
            get { return range == null ? null : range + trailer.GetValueOrFakeDefault(); }
        }

        public bool IsCardByNumber
        {
            get { return Pin == null; }
        }

        /// <summary>
        /// Карта в виде, в котором её передают задачи.
        /// </summary>
        public Brarovo.Data.PlastekCardData ConvertTo()
        {
            return new Brarovo.Data.PlastekCardData { Number = number, Pin = Pin };
        }
    }
}
