namespace VoipLiteApp.ViewModels
{
    /// <summary>Controls of the conference view that the view model selects by number.</summary>
    public enum ConferenceControls
    {
        InterpreterFirstLangBtn = 1,
        InterpreterSecondLangBtn = 2,
    }
}
