/*
 * Rewrites text for a printer by replacing chosen characters with an escape made of an underscore
 * and two hex digits, and copies every other character as it is. strConvertHex covers the command
 * characters ^ and ~, the underscore itself, the braces and the pipe. It also covers a fixed table
 * of accented letters, symbols and box-drawing characters mapped to codes _80 to _FE.
 * strConvertHexCustom escapes only ^, ~ and _. Both walk the input one UTF-16 char at a time and
 * build the result in a StringBuilder, so the output keeps the input's order and only grows where
 * an escape is inserted.
 */
using System.Linq;
using System.Text;

namespace SharedClasses.Utilities
{
    /// <summary>
    /// Holds no state, so one instance can convert any number of strings and calls do not affect
    /// each other.
    /// </summary>
    internal class SpecialCharacters
    {
        /// <summary>
        /// Returns a copy of oldText with each listed character replaced by its three-character
        /// escape: "a^b" becomes "a_5Eb" and "{x}" becomes "_7Bx_7D". A null oldText throws from
        /// Select, and an empty one yields an empty string.
        /// </summary>
        public string strConvertHex(string oldText)
        {
            StringBuilder sb = new StringBuilder();
            // Each char becomes its own one-character string so it can be matched against the
            // string cases. A character outside the Basic Multilingual Plane arrives as two
            // surrogate halves, which match no case and are copied through unchanged.
            foreach (string item in oldText.Select(c => c.ToString()))
            {
                // String cases compare ordinally, so matching is exact and case-sensitive. A
                // letter written as a base letter plus a combining accent matches nothing and
                // passes through as two plain chars.
                switch (item)
                {
                    // ^ and ~ are escaped so text in a field cannot be read as a printer command, and
                    // _ so it cannot start a hex escape.
                    case "^":
                        // Every escape is exactly an underscore followed by two uppercase hex
                        // digits, so the two characters after any escaping underscore are always
                        // the code.
                        sb.Append("_5E");
                        break;
                    case "_":
                        // For example, the input "_41" comes out as "_5F41": the underscore that
                        // opens it is escaped and the 41 stays plain text.
                        sb.Append("_5F");
                        break;
                    // The braces and pipe are escaped here but not in strConvertHexCustom, so the
                    // two methods give different output for text that contains them.
                    case "{":
                        sb.Append("_7B");
                        break;
                    case "|":
                        sb.Append("_7C");
                        break;
                    case "}":
                        sb.Append("_7D");
                        break;
                    case "~":
                        sb.Append("_7E");
                        break;
                    // From here the table maps single non-ASCII characters to codes from _80
                    // upward, one code per character. ASCII letters, digits and the remaining
                    // punctuation reach the default branch.
                    case "Ç":
                        sb.Append("_80");
                        break;
                    case "ü":
                        sb.Append("_81");
                        break;
                    case "é":
                        sb.Append("_82");
                        break;
                    case "â":
                        sb.Append("_83");
                        break;
                    case "ä":
                        sb.Append("_84");
                        break;
                    case "à":
                        sb.Append("_85");
                        break;
                    case "å":
                        sb.Append("_86");
                        break;
                    case "ç":
                        sb.Append("_87");
                        break;
                    case "ê":
                        sb.Append("_88");
                        break;
                    case "ë":
                        sb.Append("_89");
                        break;
                    // For example, "Crème" is walked as C, r, è, m, e, and only è is replaced,
                    // giving "Cr_8Ame".
                    case "è":
                        sb.Append("_8A");
                        break;
                    case "ï":
                        sb.Append("_8B");
                        break;
                    case "î":
                        sb.Append("_8C");
                        break;
                    case "ì":
                        sb.Append("_8D");
                        break;
                    // Upper-case forms have their own codes apart from their lower-case pair: ä is
                    // _84 while Ä is _8E. Case must be kept exact when editing the table.
                    case "Ä":
                        sb.Append("_8E");
                        break;
                    case "Å":
                        sb.Append("_8F");
                        break;
                    case "É":
                        sb.Append("_90");
                        break;
                    case "æ":
                        sb.Append("_91");
                        break;
                    case "Æ":
                        sb.Append("_92");
                        break;
                    case "ô":
                        sb.Append("_93");
                        break;
                    case "ö":
                        sb.Append("_94");
                        break;
                    case "ò":
                        sb.Append("_95");
                        break;
                    case "û":
                        sb.Append("_96");
                        break;
                    case "ù":
                        sb.Append("_97");
                        break;
                    case "ÿ":
                        sb.Append("_98");
                        break;
                    case "Ö":
                        sb.Append("_99");
                        break;
                    case "Ü":
                        sb.Append("_9A");
                        break;
                    case "ø":
                        sb.Append("_9B");
                        break;
                    case "£":
                        sb.Append("_9C");
                        break;
                    case "Ø":
                        sb.Append("_9D");
                        break;
                    case "×":
                        sb.Append("_9E");
                        break;
                    case "ƒ":
                        sb.Append("_9F");
                        break;
                    case "á":
                        sb.Append("_A0");
                        break;
                    case "í":
                        sb.Append("_A1");
                        break;
                    case "ó":
                        sb.Append("_A2");
                        break;
                    case "ú":
                        sb.Append("_A3");
                        break;
                    // For example, "Año ½" becomes "A_A4o _AB", with the space copied as it is.
                    case "ñ":
                        sb.Append("_A4");
                        break;
                    case "Ñ":
                        sb.Append("_A5");
                        break;
                    case "ª":
                        sb.Append("_A6");
                        break;
                    case "º":
                        sb.Append("_A7");
                        break;
                    case "¿":
                        sb.Append("_A8");
                        break;
                    case "®":
                        sb.Append("_A9");
                        break;
                    case "¬":
                        sb.Append("_AA");
                        break;
                    case "½":
                        sb.Append("_AB");
                        break;
                    case "¼":
                        sb.Append("_AC");
                        break;
                    case "¡":
                        sb.Append("_AD");
                        break;
                    case "«":
                        sb.Append("_AE");
                        break;
                    case "»":
                        sb.Append("_AF");
                        break;
                    // Shading, line and block-drawing characters are included alongside the
                    // letters, so each such glyph in a field is also sent as an escape instead of
                    // as its raw character.
                    case "░":
                        sb.Append("_B0");
                        break;
                    case "▒":
                        sb.Append("_B1");
                        break;
                    case "▓":
                        sb.Append("_B2");
                        break;
                    case "│":
                        sb.Append("_B3");
                        break;
                    case "┤":
                        sb.Append("_B4");
                        break;
                    case "Á":
                        sb.Append("_B5");
                        break;
                    case "Â":
                        sb.Append("_B6");
                        break;
                    case "À":
                        sb.Append("_B7");
                        break;
                    case "©":
                        sb.Append("_B8");
                        break;
                    case "╣":
                        sb.Append("_B9");
                        break;
                    case "║":
                        sb.Append("_BA");
                        break;
                    case "╗":
                        sb.Append("_BB");
                        break;
                    case "╝":
                        sb.Append("_BC");
                        break;
                    case "¢":
                        sb.Append("_BD");
                        break;
                    case "¥":
                        sb.Append("_BE");
                        break;
                    case "┐":
                        sb.Append("_BF");
                        break;
                    case "└":
                        sb.Append("_C0");
                        break;
                    case "┴":
                        sb.Append("_C1");
                        break;
                    case "┬":
                        sb.Append("_C2");
                        break;
                    case "├":
                        sb.Append("_C3");
                        break;
                    case "─":
                        sb.Append("_C4");
                        break;
                    case "┼":
                        sb.Append("_C5");
                        break;
                    case "ã":
                        sb.Append("_C6");
                        break;
                    case "Ã":
                        sb.Append("_C7");
                        break;
                    case "╚":
                        sb.Append("_C8");
                        break;
                    case "╔":
                        sb.Append("_C9");
                        break;
                    case "╩":
                        sb.Append("_CA");
                        break;
                    case "╦":
                        sb.Append("_CB");
                        break;
                    case "╠":
                        sb.Append("_CC");
                        break;
                    case "═":
                        sb.Append("_CD");
                        break;
                    case "╬":
                        sb.Append("_CE");
                        break;
                    case "¤":
                        sb.Append("_CF");
                        break;
                    case "ð":
                        sb.Append("_D0");
                        break;
                    case "Ð":
                        sb.Append("_D1");
                        break;
                    case "Ê":
                        sb.Append("_D2");
                        break;
                    case "Ë":
                        sb.Append("_D3");
                        break;
                    case "È":
                        sb.Append("_D4");
                        break;
                    case "ı":
                        sb.Append("_D5");
                        break;
                    case "Í":
                        sb.Append("_D6");
                        break;
                    case "Î":
                        sb.Append("_D7");
                        break;
                    case "Ï":
                        sb.Append("_D8");
                        break;
                    case "┘":
                        sb.Append("_D9");
                        break;
                    case "┌":
                        sb.Append("_DA");
                        break;
                    case "█":
                        sb.Append("_DB");
                        break;
                    case "▄":
                        sb.Append("_DC");
                        break;
                    case "¦":
                        sb.Append("_DD");
                        break;
                    case "Ì":
                        sb.Append("_DE");
                        break;
                    case "▀":
                        sb.Append("_DF");
                        break;
                    case "Ó":
                        sb.Append("_E0");
                        break;
                    case "ß":
                        sb.Append("_E1");
                        break;
                    case "Ô":
                        sb.Append("_E2");
                        break;
                    case "Ò":
                        sb.Append("_E3");
                        break;
                    case "õ":
                        sb.Append("_E4");
                        break;
                    case "Õ":
                        sb.Append("_E5");
                        break;
                    case "µ":
                        sb.Append("_E6");
                        break;
                    case "þ":
                        sb.Append("_E7");
                        break;
                    case "Þ":
                        sb.Append("_E8");
                        break;
                    case "Ú":
                        sb.Append("_E9");
                        break;
                    case "Û":
                        sb.Append("_EA");
                        break;
                    case "Ù":
                        sb.Append("_EB");
                        break;
                    case "ý":
                        sb.Append("_EC");
                        break;
                    case "Ý":
                        sb.Append("_ED");
                        break;
                    case "¯":
                        sb.Append("_EE");
                        break;
                    case "´":
                        sb.Append("_EF");
                        break;
                    // No entry yields _F0: the code after ´ (_EF) is _F1 for ±.
                    case "±":
                        sb.Append("_F1");
                        break;
                    case "‗":
                        sb.Append("_F2");
                        break;
                    case "¾":
                        sb.Append("_F3");
                        break;
                    case "¶":
                        sb.Append("_F4");
                        break;
                    case "§":
                        sb.Append("_F5");
                        break;
                    case "÷":
                        sb.Append("_F6");
                        break;
                    case "¸":
                        sb.Append("_F7");
                        break;
                    case "°":
                        sb.Append("_F8");
                        break;
                    case "¨":
                        sb.Append("_F9");
                        break;
                    case "·":
                        sb.Append("_FA");
                        break;
                    case "¹":
                        sb.Append("_FB");
                        break;
                    case "³":
                        sb.Append("_FC");
                        break;
                    case "²":
                        sb.Append("_FD");
                        break;
                    case "■":
                        sb.Append("_FE");
                        break;
                    // Anything not listed, including plain letters, digits, spaces and characters
                    // outside the table, is appended unchanged. Input with no listed characters
                    // therefore comes back equal to the input.
                    default:
                        sb.Append(item);
                        break;
                }
            }
            // The result is at least as long as oldText and grows by two characters for each
            // escape: "^~" (2 chars) becomes "_5E_7E" (6 chars).
            return sb.ToString();
        }

        /// <summary>
        /// Lighter variant: it escapes only ^, ~ and _ and leaves accented and other characters as
        /// they are.
        /// </summary>
        public string strConvertHexCustom(string oldText)
        {
            // Uses the same single-pass StringBuilder walk as strConvertHex, but with only three
            // cases. Braces, pipe and every accented or box-drawing character are copied
            // unchanged.
            StringBuilder sb = new StringBuilder();
            // Each char is matched as a one-character string, so surrogate halves and combining
            // marks pass through unchanged.
            foreach (string item in oldText.Select(c => c.ToString()))
            {
                switch (item)
                {
                    // These three cases produce the same escapes as in strConvertHex. Text whose
                    // only listed characters are ^, ~ and _ gives identical output from both
                    // methods: "a^_b" becomes "a_5E_5Fb" either way.
                    case "^":
                        sb.Append("_5E");
                        break;
                    case "~":
                        sb.Append("_7E");
                        break;
                    case "_":
                        sb.Append("_5F");
                        break;

                    // For example, "é~" becomes "é_7E" here, whereas strConvertHex gives "_82_7E".
                    default:
                        sb.Append(item);
                        break;
                }
            }
            // Null input throws from Select and empty input returns an empty string, as in
            // strConvertHex.
            return sb.ToString();
        }
    }
}
