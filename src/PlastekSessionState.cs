/*
 * Plastek session states, ordered new, opening, opened, closing, closed.
 */
namespace Brarovo.CashServer.PaymentSystem.Plastek {
    public enum PlastekSessionState {
        NEW,
        OPENING,
        OPENED,
        CLOSING,
        CLOSED,
    }
}
