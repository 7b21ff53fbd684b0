/*
 * Maps one positioning entry of a workview: its id, type, element, header index and members. Each
 * member has an "index-formula" array and a single "set-formula" object, both of type
 * PositioningMembersSetFormula, plus an apply-to string. Each formula entry holds formula text, a
 * set number and an index.
 */
using DrateNo.Utility;
using Newtonsoft.Json;
using System;

namespace DrateNo.Responses.Workview
{
    [Serializable]
    public class PositioningData
    {
        [JsonProperty("id")]
        public string ID { get; set; }
        [JsonProperty("type")]
        public string Type { get; set; }
        [JsonProperty("element")]
        public string Element { get; set; }
        /// <summary>
        /// JSON key "headerid" maps to an int named HeaderIndex; a missing key gives 0.
        /// </summary>
        [JsonProperty("headerid")]
        public int HeaderIndex { get; set; }
        [JsonProperty("members")]
        public PositioningMembers[] Members { get; set; }
    }

    [Serializable]
    public class PositioningMembers
    {
        /// <summary>
        /// Hyphenated JSON keys need these explicit names; IndexFormula is an array while
        /// SetFormula is a single object.
        /// </summary>
        [JsonProperty("index-formula")]
        public PositioningMembersSetFormula[] IndexFormula { get; set; }
        [JsonProperty("set-formula")]
        public PositioningMembersSetFormula SetFormula { get; set; }
        [JsonProperty("apply-to")]
        public string ApplyTo { get; set; }
    }

    [Serializable]
    public class PositioningMembersSetFormula
    {
        [JsonProperty("formula")]
        public string Formula { get; set; }
        /// <summary>
        /// Set and Index are ints and read 0 when their key is absent.
        /// </summary>
        [JsonProperty("set")]
        public int Set { get; set; }
        [JsonProperty("index")]
        public int Index { get; set; }
    }
}
