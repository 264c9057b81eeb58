namespace VoipLiteApp.Views.Main.SingleCall;

public sealed partial class SingleCallView : VoipViewBase
{
}
