/*
 * Holds the selected reaction type and the selected sticker's id, package id and package version.
 */
namespace VoipLiteUtilities.Models
{
  public class ReactionCache
  {
    public int SeletedType { get; set; }

    public struct StickerCacheInfo
    {
      public string Id { get; set; }
      public string PkgId { get; set; }
      public string PkgVer { get; set; }
    }

    public StickerCacheInfo SelectedSticker { get; set; }
  }
}
