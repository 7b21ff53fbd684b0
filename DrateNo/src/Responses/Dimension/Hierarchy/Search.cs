/*
 * Reads a hierarchy search reply's "elements" array into the Element type from the Set namespace.
 */
using DrateNo.Responses.Dimension.Set;
using System;

namespace DrateNo.Responses.Dimension.Hierarchy
{
    [Serializable]
    public class Search : IElrobexTaskResponse
    {
        [Newtonsoft.Json.JsonProperty("elements")]
        public Element[] Elements { get; set; }
    }
}
