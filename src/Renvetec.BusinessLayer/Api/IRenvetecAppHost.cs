/*
 * Lifecycle contract for a host: initialise, start with a string argument, stop and dispose.
 */
namespace Renvetec.BusinessLayer.Api
{
    public interface IRenvetecAppHost
    {
        void Dispose();
        void Init();
        void Stop();
        void Start(string s);
    }
}
