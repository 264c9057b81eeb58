/*
 * Receives HTTP responses, with one callback for each HTTP stack: Windows.Web.Http and
 * System.Net.Http.
 */
namespace VoipLiteUtilities.Models.Network
{
	public interface IResponseHandler
	{
		void OnResponse(HttpHead head, Windows.Web.Http.HttpResponseMessage responseMsg);

		void OnResponse2(HttpHead head, System.Net.Http.HttpResponseMessage responseMsg);
	}
}
