using ExCSS;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace DrateNo.Utility
{
    public static class Utilities
    {
        /// <summary>
        /// Reverses Compress. The input must be a complete GZip stream, or GZipStream throws
        /// InvalidDataException.
        /// </summary>
        public static byte[] Decompress(byte[] compressedData)
        {
            using (var compressedStream = new MemoryStream(compressedData))
            using (var zipStream = new System.IO.Compression.GZipStream(compressedStream, System.IO.Compression.CompressionMode.Decompress))
            using (var resultStream = new MemoryStream())
            {
                zipStream.CopyTo(resultStream);
                return resultStream.ToArray();
            }
        }

        public static byte[] Compress(byte[] uncompressedData)
        {
            using (var output = new MemoryStream())
            {
                using (var gzipStream = new System.IO.Compression.GZipStream(output, System.IO.Compression.CompressionMode.Compress))
                {
                    gzipStream.Write(uncompressedData, 0, uncompressedData.Length);
                    // Closing writes the GZip footer into output; reading output before this gives
                    // truncated data. ToArray still works on the closed MemoryStream.
                    gzipStream.Close();

                    return output.ToArray();
                }
            }
        }

        /// <summary>
        /// Returns whether or not the given index is within the <see cref="List{T}"/>'s bounds (>= 0 and < Count)
        /// </summary>
        /// <typeparam name="T">The list type</typeparam>
        /// <param name="index">index to test</param>
        /// <returns>Whether or not the given index is within the <see cref="List{T}"/>'s bounds (>= 0 and < Count)</returns>
        public static bool InBounds<T>(this List<T> list, int index) => index >= 0 && index < list.Count;

        /// <summary>
        /// Returns whether or not the given index is within the <see cref="Array"/>'s bounds (>= 0 and < Length)
        /// </summary>
        /// <param name="index">index to test</param>
        /// <returns>Whether or not the given index is within the <see cref="Array"/>'s bounds (>= 0 and < Length)</returns>
        public static bool InBounds(this Array list, int index) => index >= 0 && index < list.Length;

        /// <summary>
        /// Adds spaces to each capital letter in a sentence
        /// </summary>
        /// <param name="text">The sentence to modify</param>
        /// <param name="preserveAcronyms">Whether or not to leave acronyms alone</param>
        /// <returns>A new sentence which has spaces added to each capital letter</returns>
        public static string AddSpacesToSentence(this string text, bool preserveAcronyms)
        {
            // Null, empty or whitespace-only input returns an empty string, not the input.
            if (string.IsNullOrWhiteSpace(text))
                return string.Empty;

            // A capacity of twice the length covers the worst case of a space before every
            // character.
            StringBuilder newText = new StringBuilder(text.Length * 2);
            // The first character is kept as is and never gets a space before it.
            newText.Append(text[0]);

            for (int i = 1; i < text.Length; i++)
            {
                // "ThisIsAnHTMLPage" gives "This Is An HTML Page" with preserveAcronyms and "This
                // Is An HTMLPage" without. A capital that follows a space gets no extra space.
                if (char.IsUpper(text[i]))
                    if ((text[i - 1] != ' ' && !char.IsUpper(text[i - 1])) ||
                        (preserveAcronyms && char.IsUpper(text[i - 1]) &&
                         i < text.Length - 1 && !char.IsUpper(text[i + 1])))
                        newText.Append(' ');
                newText.Append(text[i]);
            }

            return newText.ToString();
        }

        public static CSS ParseCSS(string css)
        {
            try
            {
                var parser = new StylesheetParser(includeUnknownRules: false);
                // The parser reads whole stylesheets, so declarations such as "color: red" are
                // wrapped in a placeholder rule before parsing.
                var stylesheet = parser.Parse("someClass{" + css + "}");
                var styleRule = stylesheet.StyleRules.First() as StyleRule;

                return new CSS()
                {
                    FontColor = styleRule.Style.Color,
                    FontWeight = styleRule.Style.FontWeight,
                    BackgroundColor = styleRule.Style.BackgroundColor,
                    BorderColor = styleRule.Style.BorderColor,
                    BorderTopWidth = styleRule.Style.BorderTopWidth,
                    BorderBottomWidth = styleRule.Style.BorderBottomWidth,
                    BorderLeftWidth = styleRule.Style.BorderLeftWidth,
                    BorderRightWidth = styleRule.Style.BorderRightWidth
                };
            }
            catch
            {
                // Any failure, including no rule being produced, returns null instead of throwing.
                return null;
            }
        }
    }

    /// <summary>
    /// Style values are kept as the strings ExCSS returns; units and colour formats are not
    /// normalized.
    /// </summary>
    [Serializable]
    public class CSS
    {
        public string FontColor { get; set; }
        public string FontWeight { get; set; }
        public string BackgroundColor { get; set; }
        public string BorderColor { get; set; }
        public string BorderTopWidth { get; set; }
        public string BorderBottomWidth { get; set; }
        public string BorderLeftWidth { get; set; }
        public string BorderRightWidth { get; set; }
    }
}
