using System;
using System.Collections;
using System.Resources;
using System.Text;
using System.Windows.Forms;

namespace commonnet
{
    /// <summary>
    /// Helpers for reading Insight variables and their allowed values (Tcl lists).
    /// </summary>
    public class InsightUtil
    {
        private static ResourceManager _rmPucApp;     // Resource for localized strings in PUCApplication

        /// <summary>
        /// Fill modes with the values Insight allows for a variable.
        /// </summary>
        /// <param name="var"> Insight variable name </param>
        /// <param name="modes"> Receives key = internal value, value = display text </param>
        /// <param name="localize"> Translate the display text with the application resources </param>
        public static void GetInsightModes(string var, IDictionary modes, bool localize)
        {
            // Each buffer's capacity is passed with it as the size given to the command, so these
            // capacities set how much each Insight command can return.
            StringBuilder result = new StringBuilder(2000);
            StringBuilder display = new StringBuilder(200);
            StringBuilder token = new StringBuilder(100);

            Module1.doInsightCmd(string.Format("vardata {0} -modes", var), result, result.Capacity);
            string list = result.ToString();

            // Each element of the list costs one varDisplayValue command. An empty list adds
            // nothing, and modes is never cleared, so earlier entries stay. A repeated key keeps
            // the last display text.
            int position = GetNextTclToken(list, 0, ref token);
            while (position >= 0)
            {
                string key = token.ToString();
                // The display buffer is reused for every mode, so it has to be emptied before each
                // command.
                display.Remove(0, display.Length);
                Module1.doInsightCmd(string.Format("varDisplayValue {0} {1}", var, key), display, display.Capacity);
                string text = display.ToString();
                if (localize)
                {
                    // The resource manager is loaded on first use and then shared by every later
                    // call.
                    if (_rmPucApp == null)
                    {
                        _rmPucApp = RaldezaUtil.GetPucApplicationResources();
                    }
                    // ResourceManager.GetString returns null for a name it has no resource for, so
                    // an untranslated mode gets a null display text.
                    text = _rmPucApp.GetString(text);
                }
                modes[key] = text;
                position = GetNextTclToken(list, position, ref token);
            }
        }

        /// <summary>
        /// Show the current value of an Insight variable in a combo box filled from its modes.
        /// </summary>
        public static void MapInsightModeValue(string var, ComboBox combo, IDictionary modes)
        {
            StringBuilder result = new StringBuilder(200);
            Module1.doInsightCmd(string.Format("set {0}", var), result, result.Capacity);
            // If the current value is not one of the keys in modes, the combo box text is left
            // unchanged.
            object text = modes[result.ToString()];
            if (text != null)
            {
                combo.Text = text.ToString();
            }
        }

        /// <summary>
        /// Get the next element of a Tcl list.
        /// </summary>
        /// <param name="list"> Tcl list </param>
        /// <param name="pos"> Position to start at </param>
        /// <param name="token"> Receives the element, without its braces </param>
        /// <returns> Position after the element; less than 0 when there is none </returns>
        public static int GetNextTclToken(string list, int pos, ref StringBuilder token)
        {
            int i = pos;
            // The token is cleared first, so when the method returns -1 the token is empty.
            token.Remove(0, token.Length);

            while (i < list.Length && Char.IsWhiteSpace(list[i]))
            {
                i++;
            }
            if (i >= list.Length)
            {
                return -1;
            }

            // Only the outer braces are dropped, and nested ones are kept. For "{a {b c}} d" the
            // token is "a {b c}" and the method returns 9, the index just past the closing brace.
            // With an unclosed brace the token runs to the end of the string.
            if (list[i] == '{')
            {
                int depth = 1;
                for (i++; i < list.Length; i++)
                {
                    if (list[i] == '{')
                    {
                        depth++;
                    }
                    else if (list[i] == '}' && --depth == 0)
                    {
                        i++;
                        break;
                    }
                    token.Append(list[i]);
                }
            }
            else
            {
                // A bare word ends at the next whitespace character. Braces inside it are kept as
                // ordinary characters.
                while (i < list.Length && !Char.IsWhiteSpace(list[i]))
                {
                    token.Append(list[i]);
                    i++;
                }
            }
            return i;
        }
    }
}
