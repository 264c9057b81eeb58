/*
 * Reads typed values from System.Text.Json elements with a fallback. Each GetValue looks up one
 * property and returns it when it has the expected kind and form; otherwise it returns the
 * caller's init value, and the optional onResult callback reports which case applied.
 * ParserI18Dictionary copies the string members of a nested object into a dictionary. TryParseJson
 * deserializes a whole string into a type and reports failure through its return value instead of
 * throwing.
 */
using System.Collections.Generic;
using System.Text.Json;
using VoipLiteUtilities.LogUtil;
using System;
using System.Text.Json.Serialization;


namespace VoipLiteUtilities
{
    /// <summary>
    /// JSON 파서 유틸
    /// </summary>
    public static class JsonUtil
    {
        /// <summary>
        /// Long 파서
        /// </summary>
        /// <param name="init"></param>
        /// <param name="root"></param>
        /// <param name="name"></param>
        /// <param name="onResult"></param>
        /// <returns></returns>
        public static long GetValue(long init, ref JsonElement root, string name, Action<bool, long> onResult = null)
        {
            // A number given as a string, such as "42", parses to 42, the same as the number 42. A
            // number that is not a whole value fitting a long, such as 3.5, and a string that does
            // not parse both fall back to init without a warning; the warning is logged only for
            // other kinds, such as true or null.
            if (root.TryGetProperty(name, out var value))
            {
                if (value.ValueKind == JsonValueKind.String)
                {
                    if (long.TryParse(value.GetString(), out var outResult))
                    {
                        onResult?.Invoke(true, outResult);
                        return outResult;
                    }
                }
                else if (value.ValueKind == JsonValueKind.Number)
                {
                    if (value.TryGetInt64(out var outResult))
                    {
                        onResult?.Invoke(true, outResult);
                        return outResult;
                    }
                }
                else
                {
                    Logger.Write(LogLevel.WARN, $"GetValue cannot get number, JsonValueKind: {value.ValueKind}, name: {name}, init value: {init}");
                }
            }

            // onResult gets exactly one call per lookup: (true, value) on success above, or
            // (false, init) here.
            onResult?.Invoke(false, init);

            return init;
        }

        /// <summary>
        /// Boolean 파서
        /// </summary>
        /// <param name="init"></param>
        /// <param name="root"></param>
        /// <param name="name"></param>
        /// <param name="onResult"></param>
        /// <returns></returns>
        public static bool GetValue(bool init, ref JsonElement root, string name, Action<bool, bool> onResult = null)
        {
            if (root.TryGetProperty(name, out var value))
            {
                // Only JSON true and false count, so the string "true" or the number 1 returns
                // init.
                if (value.ValueKind == JsonValueKind.True || value.ValueKind == JsonValueKind.False)
                {
                    var outResult = value.GetBoolean();

                    onResult?.Invoke(true, outResult);

                    return outResult;
                }
            }

            onResult?.Invoke(false, init);

            return init;
        }

        /// <summary>
        /// string 파서
        /// </summary>
        /// <param name="init"></param>
        /// <param name="root"></param>
        /// <param name="name"></param>
        /// <param name="onResult"></param>
        /// <returns></returns>
        public static string GetValue(string init, ref JsonElement root, string name, Action<bool, string> onResult = null)
        {
            // An empty string is treated like a missing property, so "" in the JSON returns init.
            if (root.TryGetProperty(name, out var value) && value.ValueKind == JsonValueKind.String && !string.IsNullOrEmpty(value.GetString()))
            {
                var outResult = value.GetString();

                onResult?.Invoke(true, outResult);

                return outResult;
            }

            onResult?.Invoke(false, init);

            return init;
        }

        /// <summary>
        /// 언어 팩 딕셔너리에 대한 파서 함수입니다. 
        /// </summary>
        /// <param name="value">파싱 대상</param>
        /// <param name="key">Json Root 객체에서 파싱을 원하는 객체에 대한 키 값</param>
        /// <param name="output">파싱해서 설정하고자 하는 딕셔너리 객체</param>
        public static void ParserI18Dictionary(this JsonElement value, string key, ref Dictionary<string, string> output)
        {
            // If the key is missing or is not an object, output is left unchanged. Members with
            // string values add or overwrite entries. Keys already in output but absent from the
            // JSON stay, and members with other kinds of value are skipped.
            if (value.TryGetProperty(key, out var jsonValue0)
                    && jsonValue0.ValueKind == JsonValueKind.Object)
            {
                var enumerator = jsonValue0.EnumerateObject();

                foreach (var innerValue0 in enumerator)
                {
                    string innerKey0 = "";

                    innerKey0 = innerValue0.Name;

                    if (innerValue0.Value.ValueKind == JsonValueKind.String)
                        output[innerKey0] = innerValue0.Value.ToString();
                }
             }
        }

        /// <summary>The same readers, called on the element: root.GetValue(init, name).</summary>
        public static long GetValue(this JsonElement root, long init, string name, Action<bool, long> onResult = null) => GetValue(init, ref root, name, onResult);

        public static bool GetValue(this JsonElement root, bool init, string name, Action<bool, bool> onResult = null) => GetValue(init, ref root, name, onResult);

        public static string GetValue(this JsonElement root, string init, string name, Action<bool, string> onResult = null) => GetValue(init, ref root, name, onResult);

        /// <summary>
        /// The Try Parse
        /// </summary>
        /// <typeparam name="T">Result Type</typeparam>
        /// <param name="source">The Source</param>
        /// <param name="result">The Result</param>
        /// <returns>성공여부, true is success, false is fail</returns>
        public static bool TryParseJson<T>(string source, out T result)
        {
            if (string.IsNullOrEmpty(source))
            {
                result = default;
                return false;
            }

            try
            {
                // Fields are included along with properties, and JsonStringEnumConverter lets enum
                // values be written as names.
                var option = new JsonSerializerOptions { IncludeFields = true };
                option.Converters.Add(new JsonStringEnumConverter());

                result = JsonSerializer.Deserialize<T>(source, option);
                // The JSON text "null" deserializes without error to null for a reference type,
                // which gives false with result null instead of throwing.
                if (result == null)
                    return false;

                return true;
            }
            catch (Exception e)
            {
                // Malformed JSON or a type mismatch lands here: the message is logged, and the
                // caller gets false with result set to default.
                Logger.Write(LogLevel.ERROR, $"TryParseJson exception {e.Message}");
                result = default;
                return false;
            }
        }
    }
}
