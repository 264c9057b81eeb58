/*
 * Drives a one-to-one call view: starting marks it initialized, signals the media view, logs and
 * starts the VOIP service, while ending removes the call view, ends the call, clears the flag,
 * then runs base teardown.
 */
using VoipLiteApp.Services.Messages;
using VoipLiteApp.Services;
using VoipLiteUtilities.LogUtil;
using NeLo2API;
using Voip.Services.VOIP;

namespace VoipLiteApp.ViewModels.VOIP
{
	[RegisterWithIoc(InstanceMode.Transient)]
	public class SingleCallViewModel : VoipCallViewModelBase
	{
		private bool _initialized = false;

		public SingleCallViewModel()
		{
		}

		public override void StartVOIP()
		{
			_initialized = true;
			MessageManager.Send(new MediaViewMessage(MediaViewMessage.MessageType.Start));
			Logger.Write(LogLevel.INFO, "start single call view", ENeloErrorCode.VOIP_TYPE);
			VoipService.Instance.Start();
		}

		/// <summary>
		/// Only clears the started flag, returning early if StartVOIP never ran or Release already
		/// did.
		/// </summary>
		public void Release()
		{
			if (!_initialized)
			{
				return;
			}
			_initialized = false;
		}

		public override void EndVOIP()
		{
			MessageManager.Send(new MainViewMessage(MainViewActionType.DeleteSingleCallView));
			VoipService.Instance.EndCall();
			Release();
			base.EndVOIP();
		}
	}
}
