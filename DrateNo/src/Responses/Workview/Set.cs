/*
 * Describes a dimension's member selection. A Set names a hierarchy and an element and holds
 * instructions, each one an action applied to an array of SetData items. SetInstruction.Clone
 * gives a copy whose items can be changed without touching the original.
 */
namespace DrateNo.Responses.Workview
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System;
    using System.Collections.Generic;

    [Serializable]
    public class Set
    {
        [JsonProperty(PropertyName = "hierarchy")]
        public string Hierarchy { get; set; }

        [JsonProperty(PropertyName = "element")]
        public string Element { get; set; }

        [JsonProperty(PropertyName = "instructions")]
        public SetInstruction[] Instructions { get; set; }
    }

    [Serializable]
    public class SetInstruction
    {
        [JsonProperty(PropertyName = "action")]
        public string Action { get; set; }

        [JsonProperty(PropertyName = "set")]
        public SetData[] Set { get; set; }

        /// <summary>
        /// Copies Action and builds a new SetData for every item, so edits to the copy's items
        /// leave this instance unchanged.
        /// </summary>
        public SetInstruction Clone()
        {
            var newSetInstruction = new SetInstruction();
            newSetInstruction.Action = Action;

            // A null Set stays null in the copy. Every item must be non-null, since each item's
            // fields are read.
            if (Set != null)
            {
                newSetInstruction.Set = new SetData[Set.Length];
                for (int i = 0; i < Set.Length; ++i)
                {
                    var oldSetData = Set[i];
                    // UnmappedFields is not copied, so extra JSON properties read into an item do
                    // not appear in its copy.
                    newSetInstruction.Set[i] = new SetData
                    {
                        ChildrenCount = oldSetData.ChildrenCount,
                        Level = oldSetData.Level,
                        Hierarchy = oldSetData.Hierarchy,
                        Name = oldSetData.Name,
                        Depth = oldSetData.Depth,
                        Type = oldSetData.Type,
                        Weight = oldSetData.Weight
                    };
                }
            }

            return newSetInstruction;
        }
    }

    [Serializable]
    public class SetData
    {
        [JsonProperty(PropertyName = "level")]
        public int Level { get; set; }

        [JsonProperty(PropertyName = "hierarchy")]
        public string Hierarchy { get; set; }

        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "childrenCount")]
        public int ChildrenCount { get; set; }

        [JsonProperty(PropertyName = "depth")]
        public int Depth { get; set; }

        [JsonProperty(PropertyName = "weight")]
        public double Weight { get; set; }

        [JsonProperty(PropertyName = "type")]
        public string Type { get; set; }

        /// <summary>
        /// Catches item properties that have no mapping above and writes them back when the item is
        /// serialized.
        /// </summary>
        [JsonExtensionData(ReadData = true, WriteData = true)]
        public Dictionary<string, JToken> UnmappedFields { get; set; }
    }
}
