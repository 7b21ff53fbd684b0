/*
 * Models the job object of a workview execution reply, from job metadata down to the grid it
 * returned. WorkviewJob holds ids, timing, counts and a WorkviewData. WorkviewData holds the cube
 * name, dimension names, column and row headers and references. Row and Column headers hold
 * members derived from CellElement, each adding its row or column number. Cell and CellValue
 * describe single cells. Extension-data dictionaries on several classes keep JSON keys not named
 * here, so extra reply fields are kept rather than lost.
 */
using DrateNo.Utility;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace DrateNo.Responses.Workview
{
    [Serializable]
    public class WorkviewJob
    {
        [JsonProperty("modelid")]
        public string ModelID { get; set; }

        [JsonProperty("activityId")]
        public string ActivityID { get; set; }

        [JsonProperty("activityName")]
        public string ActivityName { get; set; }

        /// <summary>
        /// Columns and Rows here are plain int counts; the header arrays of the same names live on
        /// WorkviewData.
        /// </summary>
        [JsonProperty("columns")]
        public int Columns { get; set; }

        [JsonProperty("rows")]
        public int Rows { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }

        /// <summary>
        /// StartedAt and FinishedAt are parsed by Json.NET's date handling; an absent key leaves
        /// DateTime.MinValue.
        /// </summary>
        [JsonProperty("start_time")]
        public DateTime StartedAt { get; set; }

        [JsonProperty("finish_time")]
        public DateTime FinishedAt { get; set; }

        /// <summary>
        /// The property keeps its lower-case name; Json.NET still reads and writes it under the
        /// "duration" key.
        /// </summary>
        [JsonProperty("duration")]
        public long duration { get; set; }

        /// <summary>
        /// Processed is a long, so counts past Int32.MaxValue still fit.
        /// </summary>
        [JsonProperty("processed")]
        public long Processed { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("action")]
        public string Action { get; set; }

        [JsonProperty("status")]
        public string Status { get; set; }

        [JsonProperty("id")]
        public string ID { get; set; }

        [JsonProperty("workview")]
        public WorkviewData Workview { get; set; }

        /// <summary>
        /// Named Fields rather than UnmappedFields as in the other classes, but it works the same
        /// way: every JSON key on the job not mapped above lands here.
        /// </summary>
        [JsonExtensionData]
        public Dictionary<string, JToken> Fields { get; set; }
    }

    [Serializable]
    public class WorkviewData
    {
        [JsonProperty("cubeName")]
        public string CubeName { get; set; }

        /// <summary>
        /// Result is an int, so a missing key reads as 0.
        /// </summary>
        [JsonProperty("result")]
        public int Result { get; set; }

        [JsonProperty("timer")]
        public string Timer { get; set; }

        /// <summary>
        /// Kept as a raw JToken, so any JSON shape is accepted and callers must convert it
        /// themselves.
        /// </summary>
        [JsonProperty("titles")]
        public JToken Titles { get; set; }

        [JsonProperty("dimensions")]
        public string[] Dimensions { get; set; }

        [JsonProperty("columns")]
        public Column[] Columns { get; set; }

        [JsonProperty("rows")]
        public Row[] Rows { get; set; }

        /// <summary>
        /// Uses the generic OrderedDictionary from DrateNo.Utility, with a string key and a list of
        /// strings for each key.
        /// </summary>
        [JsonProperty("references")]
        public OrderedDictionary<string, List<string>> References { get; set; }

        [JsonExtensionData]
        public Dictionary<string, JToken> UnmappedFields { get; set; }
    }

    /// <summary>
    /// A row header: its index, id, type, header id and element, with RowElement members that add
    /// the row number to CellElement's fields.
    /// </summary>
    [Serializable]
    public class Row
    {
        [JsonProperty("index")]
        public int Index { get; set; }
        [JsonProperty("id")]
        public string ID { get; set; }
        [JsonProperty("type")]
        public string Type { get; set; }
        /// <summary>
        /// "headerid" maps to HeaderIndex, as in Column and PositioningData.
        /// </summary>
        [JsonProperty("headerid")]
        public int HeaderIndex { get; set; }
        [JsonProperty("element")]
        public string Element { get; set; }
        [JsonProperty("members")]
        public RowElement[] Members { get; set; }
    }

    /// <summary>
    /// Base for RowElement and ColumnElement; the mappings here use it only through those two
    /// subclasses.
    /// </summary>
    [Serializable]
    public class CellElement
    {
        [JsonProperty("format")]
        public string Format { get; set; }
        [JsonProperty("name")]
        public string Name { get; set; }
        [JsonProperty("principal")]
        public string Principal { get; set; }
        [JsonProperty("access")]
        public int Access { get; set; }
        /// <summary>
        /// Set and Spacer are ints and Labeled a bool; each defaults to 0 or false when its key is
        /// missing.
        /// </summary>
        [JsonProperty("set")]
        public int Set { get; set; }
        [JsonProperty("level")]
        public int Level { get; set; }
        [JsonProperty("children")]
        public int Children { get; set; }
        [JsonProperty("hierarchy")]
        public string Hierarchy { get; set; }
        [JsonProperty("spacer")]
        public int Spacer { get; set; }
        [JsonProperty("labeled")]
        public bool Labeled { get; set; }

        /// <summary>
        /// Hyphenated JSON keys need the explicit names to map onto these properties.
        /// </summary>
        [JsonProperty("style-heading")]
        public string StyleHeading { get; set; }

        [JsonProperty("style-cell")]
        public string StyleCell { get; set; }

        /// <summary>
        /// Subclasses inherit this dictionary, so unnamed keys on row and column members are kept
        /// too.
        /// </summary>
        [JsonExtensionData]
        public Dictionary<string, JToken> UnmappedFields { get; set; }
    }

    /// <summary>
    /// The row number arrives in the "row" key; every other field is inherited.
    /// </summary>
    [Serializable]
    public class RowElement : CellElement
    {
        [JsonProperty("row")]
        public int Row { get; set; }
    }

    [Serializable]
    public class Column
    {
        [JsonProperty("index")]
        public int Index { get; set; }
        [JsonProperty("id")]
        public string ID { get; set; }
        [JsonProperty("type")]
        public string Type { get; set; }
        [JsonProperty("headerid")]
        public int HeaderIndex { get; set; }
        [JsonProperty("element")]
        public string Element { get; set; }
        [JsonProperty("members")]
        public ColumnElement[] Members { get; set; }
    }

    /// <summary>
    /// Same as RowElement, but with the "column" key.
    /// </summary>
    [Serializable]
    public class ColumnElement : CellElement
    {
        [JsonProperty("column")]
        public int Column { get; set; }
    }

    /// <summary>
    /// One cell: its address, format, styles string, the names of the elements it sits on, and a
    /// CellValue.
    /// </summary>
    [Serializable]
    public class Cell
    {
        [JsonProperty("address")]
        public string Address { get; set; }
        [JsonProperty("format")]
        public string Format { get; set; }

        [JsonProperty("styles")]
        public string Styles { get; set; }

        /// <summary>
        /// A list of element names as plain strings, not CellElement objects.
        /// </summary>
        [JsonProperty("elements")]
        public List<string> Elements { get; set; }

        [JsonProperty("value")]
        public CellValue Value { get; set; }

        /// <summary>
        /// Suppress is an int and reads 0 when the key is absent.
        /// </summary>
        [JsonProperty("suppress")]
        public int Suppress { get; set; }

        [JsonExtensionData]
        public Dictionary<string, JToken> UnmappedFields { get; set; }
    }

    /// <summary>
    /// Number is the only numeric field and reads 0 when the key is absent. Null, String and Blank
    /// are typed as strings, not booleans.
    /// </summary>
    [Serializable]
    public class CellValue
    {
        [JsonProperty("result")]
        public string Result { get; set; }
        [JsonProperty("number")]
        public double Number { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }

        /// <summary>
        /// The property names Null and String stand for the lower-case JSON keys "null" and
        /// "string", which the explicit JsonProperty names supply.
        /// </summary>
        [JsonProperty("null")]
        public string Null { get; set; }

        [JsonProperty("string")]
        public string String { get; set; }

        [JsonProperty("blank")]
        public string Blank { get; set; }

        [JsonProperty("cube")]
        public string Cube { get; set; }

        [JsonExtensionData]
        public Dictionary<string, JToken> UnmappedFields { get; set; }
    }
}
