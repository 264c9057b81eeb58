/*
 * Classes for parts of a profile card, mapped with System.Text.Json. Only ProfileCardName has a
 * member, the display name, and the others hold no fields.
 */
using System.Text.Json.Serialization;

namespace VoipLiteApp.Models.Participant
{
    public class ProfileCardName
    {
        [JsonPropertyName("displayName")]
        public string DisplayName { get; set; }
    }

    public class ProfileCardI18NName
    {
    }

    public class ProfileCardPhoto
    {
    }

    public class ProfileCardEmail
    {
    }

    public class ProfileCardTelephone
    {
    }

    public class ProfileCardMessenger
    {
    }

    public class ProfileCardCalendar
    {
    }

    public class CustomField
    {
    }
}
