using System.Text.Json.Serialization;

namespace VoipLiteApp.Models.ClovaNote
{
    /// <summary>A language the recording service can transcribe.</summary>
    public class RecognitionLanguage
    {
        [JsonPropertyName("lang")]
        public string Lang { get; set; }

        [JsonPropertyName("description")]
        public string Description { get; set; }
    }

    /// <summary>The recording service's settings for video meetings.</summary>
    public class VideoMetting
    {
    }

    /// <summary>Answer of ClovaNoteRecordPermissionApi: a service code and the contents.</summary>
    public class PermissionResponse
    {
        [JsonPropertyName("code")]
        public int Code { get; set; }

        [JsonPropertyName("contents")]
        public Contents Contents { get; set; }
    }

    /// <summary>Answer of ClovaNoteRecordRequestApi: a service code.</summary>
    public class RecordResponse
    {
        [JsonPropertyName("code")]
        public int Code { get; set; }
    }
}
