/*
 * Holds two shapes of a function catalogue reply. Formula nests groups under a "content" object,
 * while Set puts them at the top level and adds display helpers. In the Set shape, Group and
 * Function each build title-cased names from a static en-US TextInfo. Function.Type takes a
 * category from its first argument's type, falling back to "default". Members marked JsonIgnore
 * are computed on read and are never written by Json.NET.
 */
using DrateNo.Utility;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace DrateNo.Responses.Functions.List
{
    /// <summary>
    /// Groups sit one level deeper than in Set, under the "content" key; keys not named are
    /// dropped.
    /// </summary>
    [Serializable]
    public class Formula : IElrobexTaskResponse
    {
        [JsonProperty("content")]
        public Content Content { get; set; }
    }
    [Serializable]
    public class Content
    {
        [JsonProperty("groups")]
        public FormulaGroup[] Groups { get; set; }
    }

    /// <summary>
    /// A named group of formula functions.
    /// </summary>
    [Serializable]
    public class FormulaGroup
    {
        [JsonProperty("name")]
        public string Name { get; set; }
        [JsonProperty("items")]
        public FormulaFunction[] Functions { get; set; }
    }

    [Serializable]
    public class FormulaFunction
    {
        [JsonProperty("name")]
        public string Name { get; set; }
        [JsonProperty("description")]
        public string Description { get; set; }
        [JsonProperty("version")]
        public string Version { get; set; }
        [JsonProperty("arguments")]
        public FormulaArgument[] Arguments { get; set; }
    }

    [Serializable]
    public class FormulaArgument
    {
        [JsonProperty("name")]
        public string Name { get; set; }
        [JsonProperty("type")]
        public string Type { get; set; }
    }

    /// <summary>
    /// The flat catalogue shape, with groups at the top level; other top-level keys go to
    /// UnmappedFields.
    /// </summary>
    [Serializable]
    public class Set : IElrobexTaskResponse
    {
        [JsonProperty("groups")]
        public Group[] Groups { get; set; }

        [JsonExtensionData]
        public Dictionary<string, JToken> UnmappedFields { get; set; }
    }

    [Serializable]
    public class Group
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        /// Built once per type with user overrides off (the false argument), so casing rules do not
        /// follow the machine's own culture settings.
        /// </summary>
        [JsonIgnore]
        private static TextInfo _textInfo = new CultureInfo("en-US", false).TextInfo;

        /// <summary>
        /// Name goes through Utilities.AddSpacesToSentence(Name, true) and then ToTitleCase. It is
        /// not lowercased first, and ToTitleCase leaves words that are entirely upper-case as they
        /// are.
        /// </summary>
        [JsonIgnore]
        public string GetTitleName { get { return _textInfo.ToTitleCase(Utilities.AddSpacesToSentence(Name, true)); } }

        [JsonProperty("items")]
        public Function[] Functions { get; set; }
    }

    [Serializable]
    public class Function
    {
        [JsonProperty("code")]
        public string Code { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        /// Separate static copy from the one on Group, built the same way.
        /// </summary>
        [JsonIgnore]
        private static TextInfo _textInfo = new CultureInfo("en-US", false).TextInfo;

        /// <summary>
        /// Lowercases first so ToTitleCase recases every word, for example "SUM" becomes "Sum"; a
        /// null Name throws here.
        /// </summary>
        [JsonIgnore]
        public string GetTitleName { get { return _textInfo.ToTitleCase(Name.ToLower()); } }

        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("version")]
        public string Version { get; set; }

        [JsonProperty("arguments")]
        public Argument[] Arguments { get; set; }

        /// <summary>
        /// Reads only the first argument. With Arguments [{type:"Number"}, …] it returns "number".
        /// A null or empty array, or an empty first type, gives "default".
        /// </summary>
        [JsonIgnore]
        public string Type
        {
            get
            {
                // Arguments is null when the reply has no "arguments" key.
                if (Arguments != null && Arguments.Length > 0 && !string.IsNullOrEmpty(Arguments[0].Type))
                    return Arguments[0].Type.ToLower();

                return "default";
            }
        }
    }

    /// <summary>
    /// One argument of a function; the first one's Type gives Function.Type.
    /// </summary>
    [Serializable]
    public class Argument
    {
        [JsonProperty("name")]
        public string Name { get; set; }
        [JsonProperty("type")]
        public string Type { get; set; }
    }
}
