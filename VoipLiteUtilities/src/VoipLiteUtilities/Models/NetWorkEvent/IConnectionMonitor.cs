/*
 * Contract for marking the network as working or failed and for querying its status.
 */
namespace VoipLiteUtilities.Models.NetWorkEvent
{
	public interface IConnectionMonitor
	{
		void NetworkWorking();
		void NetworkError();
		bool GetNetworkStatus();
	}
}
