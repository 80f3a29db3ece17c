/*
 * Contract with a single call that starts the UDP listener.
 */
namespace Seltefen.Base.Interfaces
{
    public interface IUDPService
    {
        void StartListener();
    }
}
