/*
 * Supplies a fixed table of eighteen code-to-letter pairs that a caller gathers into a list it
 * owns. Nothing here reads or rewrites text, so matching codes against text is left to whoever
 * holds the list.
 */
using System.Collections.Generic;
using UnityEngine;
using PELVIREX;

namespace PELVIREX
{
    /// <summary>
    /// Serializable lets Unity store and show the public code and meaning fields.
    /// </summary>
    [System.Serializable]
    public class CodeMeaning
    {
        /// <summary>
        /// Holds the hex code point after a "u" with no backslash, as in "u00d3" for Ó.
        /// </summary>
        public string code;
        public string meaning;

        public CodeMeaning(string code, string meaning)
        {
            this.code = code;
            this.meaning = meaning;
        }

        /// <summary>
        /// Appends without clearing, so a second call duplicates all eighteen entries, and a null
        /// list throws.
        /// </summary>
        public static void AddUTF8Codes(List<CodeMeaning> codes)
        {
            codes.Add(new CodeMeaning("u0104", "Ą"));
            codes.Add(new CodeMeaning("u0106", "Ć"));
            codes.Add(new CodeMeaning("u0118", "Ę"));
            codes.Add(new CodeMeaning("u0141", "Ł"));
            codes.Add(new CodeMeaning("u0143", "Ń"));
            codes.Add(new CodeMeaning("u00d3", "Ó"));
            codes.Add(new CodeMeaning("u015a", "Ś"));
            codes.Add(new CodeMeaning("u0179", "Ź"));
            codes.Add(new CodeMeaning("u017b", "Ż"));

            // Each lowercase code is its uppercase code plus one, except ó, whose code is 0x20
            // above Ó.
            codes.Add(new CodeMeaning("u0105", "ą"));
            codes.Add(new CodeMeaning("u0107", "ć"));
            codes.Add(new CodeMeaning("u0119", "ę"));
            codes.Add(new CodeMeaning("u0142", "ł"));
            codes.Add(new CodeMeaning("u0144", "ń"));
            codes.Add(new CodeMeaning("u00f3", "ó"));
            codes.Add(new CodeMeaning("u015b", "ś"));
            codes.Add(new CodeMeaning("u017a", "ź"));
            codes.Add(new CodeMeaning("u017c", "ż"));
        }
    }
}
