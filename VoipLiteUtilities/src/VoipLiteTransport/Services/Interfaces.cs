/*
 * Defines the error codes and the callback contract for receiving VOIP messages and message
 * failures.
 */
using System.Dynamic;
using VoipLiteUtilities;
using VoipLiteUtilities.LogUtil;
using VoipLiteUtilities.Models;

namespace VoipLiteTransport.Services
{
	public enum VoipErrorCode
	{
		/// <summary>
		/// SentFail is 0, so a default VoipErrorCode reads as a send failure.
		/// </summary>
		SentFail = 0,
		TimeOutRespond
	}
	public interface IVoipEvent
	{
		public void OnVoipMessage(string message);
		public void OnVoipMessageError(VoipErrorCode code, string message);
	}
}
