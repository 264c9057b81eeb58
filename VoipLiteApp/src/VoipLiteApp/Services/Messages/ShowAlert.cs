/*
 * Asks for a dialog box: the content text goes into Message, and both button captions are looked
 * up from resources at construction, so a sender overrides them only when needed.
 */
using static VoipLiteApp.Views.Main.DialogBox;

namespace VoipLiteApp.Services.Messages;

class ShowAlert : MessageBase
{
    public Style Style { get; set; }
    public string ConfirmButtonText { get; set; }
    public string CancelButtonText { get; set; }
    public bool IsCenterScreen { get; set; }
    public bool IsTopMost { get; set; }
    public bool IsPreview { get; set; }
    /// <summary>
    /// Defaults to true, and Asyn defaults to false, unless the sender sets them.
    /// </summary>
    public bool DisableParent { get; set; } = true;
    public bool Asyn { get; set; } = false;

    public SubTask TaskToDo { get; set; }
    public string ContentEx { get; set; }
    public ShowAlert(string content) : base(content)
    {
        ConfirmButtonText = ResourceManager.GetValueByUid("btn_ok");
        CancelButtonText = ResourceManager.GetValueByUid("btn_cancel");
    }
}
