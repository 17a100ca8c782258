/*
 * Outcome of a step: none, succeeded, failed, unavailable, or a bad server version.
 */
namespace Renvetec.BusinessLayer.Tasks
{
    public enum StepState
    {
        None,
        Succeed,
        Failed,
        NotAvailable,
	    BadVersionServer
    }
}
