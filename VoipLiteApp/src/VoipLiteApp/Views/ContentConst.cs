namespace VoipLiteApp.Views
{
    /// <summary>Sizes shared by the views.</summary>
    public static class ContentConst
    {
        /// <summary>Width of the invite view beside the conference view.</summary>
        public const int InviteViewWidth = 360;
    }
}
