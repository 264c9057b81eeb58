/*
 * Defines the messenger services a sticker applies to and the kinds of sticker package.
 */
namespace VoipLiteApp.Models.Sticker
{
    public enum StickerMessageService
    {
        /// <summary>
        /// The nonzero values are powers of two and can be combined as flags.
        /// </summary>
        Message_None = 0,
        Message_Normal = 1,
        Message_Line = 2,
        Message_WorksAt = 4,
        Message_Works = 8,
    }

    public enum StickerPackageType
    {
        Unknown_Package = 0,
        Sticker_Package = 1,
        Emoji_Package = 2,
        Reaction_Package = 3,
        End_Package = 4,
        Favorite_Package = 5,
    }
}
