/*
 * Defines whether a popup can be cancelled, and its cancel handler.
 */
namespace Renvetec.Common
{
	public interface IPopup
	{
		bool CanCancel { get; }

		void OnPopupCancel();
	}
}
