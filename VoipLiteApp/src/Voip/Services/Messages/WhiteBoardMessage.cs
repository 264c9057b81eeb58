/*
 * Holds the data a whiteboard message can carry: a raw pixel frame, a saved image and an edit
 * permission, each attached to a WhiteBoardMessage whose Type tells which of its fields applies.
 */
using CommunityToolkit.Mvvm.Messaging;
using System.Text.Json.Serialization;
using VoipLiteApp.Services.Messages;
using Windows.Graphics.DirectX;

namespace Voip.Services.Messages
{
    /// <summary>
    /// Raw pixel frame for a whiteboard snapshot, described by its width, height and DirectX pixel
    /// format.
    /// </summary>
    public class WhiteBoardFrame
    {
        public byte[] Buffer { set; get; }

        public uint DataLength { set; get; }

        public uint Width { set; get; }

        public uint Height { set; get; }

        public DirectXPixelFormat Format { set; get; }
    }

    public class SaveImage
    {
        /// <summary>
        /// The JSON keys come from these attributes, so renaming the properties leaves the
        /// serialized names unchanged.
        /// </summary>
        [JsonPropertyName("format")]
        public string Format { set; get; }

        [JsonPropertyName("data")]
        public string Data { set; get; }

    }

    public class EditPermission
    {
        [JsonPropertyName("editpremission")]
        public bool CanEdit { set; get; }

        [JsonPropertyName("userId")]
        public string UserId { set; get; }
    }

    public sealed class WhiteBoardMessage : MessageBase
    {
        /// <summary>
        /// Each value is given explicitly, so the numbers stay the same if members are reordered.
        /// </summary>
        public enum MessageType : int
        {
            InitWebResource = 0x00,
            Release = 0x01,
            SetEditable = 0x02,
            Snapshot = 0x03,
            SaveImage = 0x04,
            EditPermission = 0x05,
            DialogAlert = 0x06
        }

        public MessageType Type { get; set; }
        public bool IsEditable { set; get; }
        /// <summary>
        /// Only some message types use these payloads; each stays null unless set.
        /// </summary>
        public WhiteBoardFrame? SnapshotFrame { set; get; }

        public SaveImage? SavedImage { set; get; }

        public EditPermission? EditPermission { set; get; }

        /// <summary>
        /// Type is left at its default of 0, which is InitWebResource.
        /// </summary>
        public WhiteBoardMessage(string msg) : base(msg)
        {

        }
        public WhiteBoardMessage(MessageType type, string msg) : base(msg)
        {
            Type = type;
        }

    }
}
