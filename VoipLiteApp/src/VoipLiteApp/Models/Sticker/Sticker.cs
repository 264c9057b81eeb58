/*
 * Holds one sticker's metadata, filled partly from JSON by Parse and partly through setters. Each
 * sticker keeps two sets of identifiers: its own id, package id and package version for its
 * PackageType, and mapped counterparts for another package type. Every getter and setter that
 * takes a StickerPackageType picks a set the same way. Unknown_Package stands for the sticker's
 * own type, a matching type selects the own fields, and any other type selects the mapped fields.
 */
using System;
using System.Text.Json.Nodes;
using VoipLiteUtilities.LogUtil;

namespace VoipLiteApp.Models.Sticker;

public class Sticker
{
    public  long   Width             { set; get; }
    public  long   Height            { set; get; }
    public  string Title             { set; get; }
    public  const int EmojiWidth  = 39;
    public  const int EmojiHeight = 39;

    protected string             Id;
    protected string             Version;
    protected string             Category;
    protected string             MappedStickerPkgId;
    protected string             MappedStickerPkgVersion;
    protected string             MappedStickerId;
    protected bool               Animation;
    protected bool               Sound;
    protected bool               Popup;
    public    StickerPackageType PackageType { set; get; }

    public Sticker(StickerPackageType type)
    {
        PackageType = type;
    }

    /// <summary>
    /// Reads only id, width and height, and a missing key leaves its field unchanged. A width or
    /// height that cannot convert to long throws inside the try and is logged. Any field assigned
    /// earlier in the same call keeps its new value.
    /// </summary>
    public void Parse(JsonObject value)
    {
        try
        {
            if (value.ContainsKey("id"))
            {
                Id = value["id"].ToString();
            }

            if (value.ContainsKey("width"))
            {
                Width = (long)value["width"];
            }

            if (value.ContainsKey("height"))
            {
                Height = (long)value["height"];
            }
        }
        catch (Exception ex)
        {
            Logger.Write(LogLevel.DEBUG, $"StickerEx Parse error: {ex}", NeLo2API.ENeloErrorCode.ErrCode_None);
        }
    }

    /// <summary>
    /// Example: GetStickerId() and GetStickerId(PackageType) both return Id, while passing any
    /// other package type returns MappedStickerId instead.
    /// </summary>
    public string GetStickerId(StickerPackageType type = StickerPackageType.Unknown_Package)
    {
        if (type == StickerPackageType.Unknown_Package)
            type = PackageType;

        return type == PackageType ? Id : MappedStickerId;
    }

    /// <summary>
    /// Writes to the same field that GetStickerId would read for the same type argument.
    /// </summary>
    public void SetStickerId(string id, StickerPackageType type = StickerPackageType.Unknown_Package)
    {
        if (type == StickerPackageType.Unknown_Package)
            type = PackageType;

        if (type == PackageType)
        {
            Id = id;
        }
        else
        {
            MappedStickerId = id;
        }
    }

    public string GetPkgId(StickerPackageType type = StickerPackageType.Unknown_Package)
    {
        if (type == StickerPackageType.Unknown_Package)
            type = PackageType;

        // The own-type package id is kept in Category, so SetPkgId and GetPkgId for the own type
        // go through that field.
        return type == PackageType ? Category : MappedStickerPkgId;
    }

    public void SetPkgId(string catId, StickerPackageType type = StickerPackageType.Unknown_Package)
    {
        if (type == StickerPackageType.Unknown_Package)
            type = PackageType;

        if (type == PackageType)
        {
            Category = catId;
        }
        else
        {
            MappedStickerPkgId = catId;
        }
    }

    /// <summary>
    /// Own-type version comes from Version; any other type reads MappedStickerPkgVersion.
    /// </summary>
    public string GetPkgVersion(StickerPackageType type = StickerPackageType.Unknown_Package)
    {
        if (type == StickerPackageType.Unknown_Package)
            type = PackageType;

        return type == PackageType ? Version : MappedStickerPkgVersion;
    }

    public void SetPkgVersion(string version, StickerPackageType type = StickerPackageType.Unknown_Package)
    {
        if (type == StickerPackageType.Unknown_Package)
            type = PackageType;

        if (type == PackageType)
        {
            Version = version;
        }
        else
        {
            MappedStickerPkgVersion = version;
        }
    }

    /// <summary>
    /// The animation, popup and sound flags are plain stored values; Parse never sets them from
    /// JSON.
    /// </summary>
    public void SetAnimation(bool isAnimation)
    {
        Animation = isAnimation;
    }

    public bool IsAnimation()
    {
        return Animation;
    }

    public void SetPopup(bool isPopup)
    {
        Popup = isPopup;
    }

    public bool IsPopup()
    {
        return Popup;
    }

    public void SetSound(bool isSound)
    {
        Sound = isSound;
    }

    public bool IsSound()
    {
        return Sound;
    }
}
