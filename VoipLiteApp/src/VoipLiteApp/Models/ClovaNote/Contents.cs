/*
 * Shape of JSON contents carrying a preferred language, recognition languages and video-meeting
 * data under camelCase keys.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace VoipLiteApp.Models.ClovaNote
{
    public class Contents
    {
        [JsonPropertyName("userPreferenceLanguage")]
        public string UserPreferenceLanguage { get; set; }

        [JsonPropertyName("recognitionLanguage")]
        public List<RecognitionLanguage> RecognitionLanguages { get; set; } = new List<RecognitionLanguage>();

        [JsonPropertyName("videoMeeting")]
        public VideoMetting VideoMeeting { get; set; }
    }
}
