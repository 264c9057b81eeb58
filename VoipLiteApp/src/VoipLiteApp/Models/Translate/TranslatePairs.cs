/*
 * Keeps the list of translation language pairs and a lookup from source-language keys to display
 * names. UpdateTranslatorConfigData stores translator configuration. Load turns it into
 * TranslateLanguage entries through GetLanguages2, or, when no translators are stored, parses the
 * built-in default list from embedded JSON. The Load callback replaces the pairs and rebuilds the
 * key list and key-to-name map that the auto-translate lookups read, so calling Load before
 * UpdateTranslatorConfigData yields the default list.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Serialization;
using VoipLiteTransport.Services;
using VoipLiteUtilities;
using VoipLiteUtilities.LogUtil;

namespace VoipLiteApp.Models.Translate;

public class TranslatePairs
{
    /// <summary>
    /// Source-language keys in pair order; a key appears twice if two pairs share a source.
    /// </summary>
    private readonly List<string> _autoTranslateList = new ();
    /// <summary>
    /// Source key to display name; for a repeated key the first name wins, because TryAdd skips
    /// existing keys.
    /// </summary>
    private readonly ConcurrentDictionary<string, string> _autoTranslateNameMap = new ();

    private List<TranslateLanguage> _pairs = new ();
    private readonly object _pairsLock = new ();

    private List<Translator> _translators = new ();

    /// <summary>
    /// GetLanguages2 invokes the callback before it returns, so the lists are rebuilt by the time
    /// Load returns. A null or empty result would still replace _pairs but keep the old key list
    /// and name map.
    /// </summary>
    public void Load()
    {
        GetLanguages2((List<TranslateLanguage>? languages) =>
                      {
                          _pairs = languages;
                          if (languages is {Count: > 0})
                          {
                              _autoTranslateList.Clear();
                              _autoTranslateNameMap.Clear();

                              var sourceLanguages = languages.Select(lang => lang.Source);
                              foreach (TranslateSource src in sourceLanguages)
                              {
                                  _autoTranslateList.Add(src.LanguageKey);
                                  _autoTranslateNameMap.TryAdd(src.LanguageKey, src.Name);
                              }
                          }
                      });
    }

    /// <summary>
    /// Returns the stored list reference itself, so a later Load is seen only by calling Get again.
    /// </summary>
    public List<TranslateLanguage> Get()
    {
        lock (_pairsLock)
        {
            return _pairs;
        }
    }

    /// <summary>
    /// Appends keys to the caller's list without clearing it. When no keys are loaded, for example
    /// before Load, it returns false and leaves the list untouched.
    /// </summary>
    public bool LoadAutoTranslateList(ref List<string> translateList)
    {
        if (_autoTranslateList.Count < 1)
            return false;

        foreach (string key in _autoTranslateList)
        {
            translateList.Add(key);
        }

        return true;
    }

    /// <summary>
    /// Null, empty and unknown keys all yield an empty string rather than null.
    /// </summary>
    public string GetAutoTranslateName(string key)
    {
        if (string.IsNullOrEmpty(key))
            return "";

        if (_autoTranslateNameMap.TryGetValue(key, out string? name))
            return name;

        return "";
    }

    /// <summary>
    /// Reverse lookup by display name. When nothing matches, FirstOrDefault yields a default pair
    /// whose Key is null, which becomes an empty string. If two keys share a name, the one returned
    /// follows the dictionary's enumeration order.
    /// </summary>
    public string GetAutoTranslateKey(string value)
    {
        var key = _autoTranslateNameMap.FirstOrDefault(lang => lang.Value == value).Key;
        if (key != null)
            return key;

        return "";
    }

    /// <summary>
    /// Builds one TranslateLanguage per stored translator, copying the source language and each
    /// target's raw value and display name. Vendor and Status stay unset on this path and are
    /// filled only from the default JSON.
    /// </summary>
    private void GetLanguages2(Action<List<TranslateLanguage>> onResult)
    {
        List<TranslateLanguage> translateLanguages = new List<TranslateLanguage>();

        foreach (var translator in _translators)
        {
            var source = new TranslateSource()
            {
                LanguageKey = translator.Source.Language,
                Name        = translator.Source.Name
            };

            var targetList = new List<TranslateTarget>();

            foreach (var targetInfo in translator.Targets)
            {
                targetList.Add(new TranslateTarget
                {
                    LanguageKey = targetInfo.TargetRawValue,
                    Name        = targetInfo.DisplayName
                });
            }

            var lang = new TranslateLanguage()
            {
                Source  = source,
                Targets = targetList
            };

            translateLanguages.Add(lang);
        }

        // With no translators, the embedded default list is parsed instead. If parsing fails,
        // onResult is never called and Load changes nothing.
        if (translateLanguages.Count > 0)
        {
            onResult(translateLanguages);
        }
        else
        {
            // Setting default returning data
            const string                 languageJsonData = "{\"languages\":[{\"source\":{\"language\":\"en\",\"name\":\"English\"},\"target\":[{\"language\":\"ja\",\"vendor\":\"papago\",\"name\":\"Japanese\",\"status\":\"release\"},{\"language\":\"ko\",\"vendor\":\"papago\",\"name\":\"Korean\",\"status\":\"release\"}]},{\"source\":{\"language\":\"ja\",\"name\":\"Japanese\"},\"target\":[{\"language\":\"en\",\"vendor\":\"papago\",\"name\":\"English\",\"status\":\"release\"},{\"language\":\"ko\",\"vendor\":\"papago\",\"name\":\"Korean\",\"status\":\"release\"},{\"language\":\"zh-CN\",\"vendor\":\"papago\",\"name\":\"Chinese(CHN)\",\"status\":\"release\"},{\"language\":\"zh-TW\",\"vendor\":\"papago\",\"name\":\"Chinese(TWN)\",\"status\":\"release\"},{\"language\":\"vi\",\"vendor\":\"google\",\"name\":\"Vietnamese\",\"status\":\"release\"},{\"language\":\"th\",\"vendor\":\"google\",\"name\":\"Thai\",\"status\":\"release\"},{\"language\":\"id\",\"vendor\":\"google\",\"name\":\"Indonesian\",\"status\":\"release\"}]},{\"source\":{\"language\":\"ko\",\"name\":\"Korean\"},\"target\":[{\"language\":\"en\",\"vendor\":\"papago\",\"name\":\"English\",\"status\":\"release\"},{\"language\":\"ja\",\"vendor\":\"papago\",\"name\":\"Japanese\",\"status\":\"release\"},{\"language\":\"zh-CN\",\"vendor\":\"papago\",\"name\":\"Chinese(CHN)\",\"status\":\"release\"},{\"language\":\"zh-TW\",\"vendor\":\"papago\",\"name\":\"Chinese(TWN)\",\"status\":\"release\"},{\"language\":\"fr\",\"vendor\":\"papago\",\"name\":\"French\",\"status\":\"release\"},{\"language\":\"vi\",\"vendor\":\"papago\",\"name\":\"Vietnamese\",\"status\":\"release\"},{\"language\":\"th\",\"vendor\":\"google\",\"name\":\"Thai\",\"status\":\"release\"},{\"language\":\"id\",\"vendor\":\"google\",\"name\":\"Indonesian\",\"status\":\"release\"},{\"language\":\"es\",\"vendor\":\"google\",\"name\":\"Spanish\",\"status\":\"release\"}]},{\"source\":{\"language\":\"zh-CN\",\"name\":\"Chinese(CHN)\"},\"target\":[{\"language\":\"ja\",\"vendor\":\"papago\",\"name\":\"Japanese\",\"status\":\"release\"},{\"language\":\"ko\",\"vendor\":\"papago\",\"name\":\"Korean\",\"status\":\"release\"}]},{\"source\":{\"language\":\"zh-TW\",\"name\":\"Chinese(TWN)\"},\"target\":[{\"language\":\"ja\",\"vendor\":\"papago\",\"name\":\"Japanese\",\"status\":\"release\"},{\"language\":\"ko\",\"vendor\":\"papago\",\"name\":\"Korean\",\"status\":\"release\"}]},{\"source\":{\"language\":\"fr\",\"name\":\"French\"},\"target\":[{\"language\":\"ko\",\"vendor\":\"papago\",\"name\":\"Korean\",\"status\":\"release\"}]},{\"source\":{\"language\":\"vi\",\"name\":\"Vietnamese\"},\"target\":[{\"language\":\"ja\",\"vendor\":\"google\",\"name\":\"Japanese\",\"status\":\"release\"},{\"language\":\"ko\",\"vendor\":\"papago\",\"name\":\"Korean\",\"status\":\"release\"}]},{\"source\":{\"language\":\"th\",\"name\":\"Thai\"},\"target\":[{\"language\":\"ja\",\"vendor\":\"google\",\"name\":\"Japanese\",\"status\":\"release\"},{\"language\":\"ko\",\"vendor\":\"google\",\"name\":\"Korean\",\"status\":\"release\"}]},{\"source\":{\"language\":\"id\",\"name\":\"Indonesian\"},\"target\":[{\"language\":\"ja\",\"vendor\":\"google\",\"name\":\"Japanese\",\"status\":\"release\"},{\"language\":\"ko\",\"vendor\":\"google\",\"name\":\"Korean\",\"status\":\"release\"}]},{\"source\":{\"language\":\"es\",\"name\":\"Spanish\"},\"target\":[{\"language\":\"ko\",\"vendor\":\"google\",\"name\":\"Korean\",\"status\":\"release\"}]}]}";

            if (JsonUtil.TryParseJson<GetLanguagesResult>(languageJsonData, out GetLanguagesResult result))
            {
                onResult(result.Languages);
            }
        }
    }

    /// <summary>
    /// A null or empty list is ignored and the previous translators stay in use. The caller's list
    /// is stored by reference, so later changes to it show up in the next Load.
    /// </summary>
    public void UpdateTranslatorConfigData(List<Translator>? translators )
    {
        if (translators is {Count: > 0})
        {
            _translators = translators;
        }

    }
}

/// <summary>
/// Matches the top-level object of the language JSON.
/// </summary>
public struct GetLanguagesResult
{
    [JsonPropertyName("languages")] public List<TranslateLanguage> Languages { get; set; }
}

/// <summary>
/// One source language with the targets it can be translated into; the JSON key for the target list
/// is singular.
/// </summary>
public struct TranslateLanguage
{
    [JsonPropertyName("source")] public TranslateSource        Source  { get; set; }
    [JsonPropertyName("target")] public List<TranslateTarget> Targets { get; set; }
}

public struct TranslateSource
{
    [JsonPropertyName("language")] public string LanguageKey { get; set; }
    [JsonPropertyName("name")]     public string Name        { get; set; }
}

/// <summary>
/// Vendor and Status are only present when entries come from JSON.
/// </summary>
public struct TranslateTarget
{
    [JsonPropertyName("language")] public string LanguageKey { get; set; }
    [JsonPropertyName("name")]     public string Name        { get; set; }
    [JsonPropertyName("vendor")]   public string Vendor      { get; set; }
    [JsonPropertyName("status")]   public string Status      { get; set; }
}
