/*
 * Two payment modes: VirtualCurrency (0) or Paypal (1).
 */
namespace Renvetec.Api.Common
{
	public enum PaymentMode
	{
		VirtualCurrency,
		Paypal
	}
}
