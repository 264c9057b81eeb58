namespace VoipLiteApp.Views.Main
{
    /// <summary>How a dialog was closed: confirmed, cancelled, or neither (closed otherwise).</summary>
    public enum DialogResult
    {
        Nothing,
        Confirm,
        Cancel,
    }
}
