/*
 * Collects text lines in a StringBuilder and prefixes each appended line with Indenter repeated
 * IndentLevel times. The prefix is rebuilt only when IndentLevel changes.
 */
using System.Text;

namespace Utility.Text
{
    public class TextBuilder
    {
        #region Properties
		/// <summary>
		/// Changing Indenter affects the prefix only after the next change to IndentLevel, because
		/// the prefix is built inside the IndentLevel setter.
		/// </summary>
		public string Indenter { get; set; } = "\t";
        
        private int _indent = 0;
        public int IndentLevel
        {
            get => _indent;
            set
            {
                if (_indent == value) return;

                _indent = value;
                // Example: Indenter "\t" with value 2 gives a two-tab prefix. A zero or negative
                // value leaves the prefix empty.
                _indentStr = "";

                for(int i = 0; i < value; i++)
                {
                    _indentStr += Indenter;
                }
            }
        }
        #endregion

        #region Fields
        private StringBuilder sb = new StringBuilder();
		private string _indentStr = "";
        #endregion

		public void Clear()
		{
			sb.Clear();
			IndentLevel = 0;
		}

        public override string ToString()
        {
            return sb.ToString();
        }

        /// <summary>
        /// Return what you append since last Flush() and clear it
        /// </summary>
		public string Flush()
        {
            string str = sb.ToString();

            // Through Clear, this also resets IndentLevel to 0, so text appended after Flush
            // starts unindented.
            Clear();

            return str;
        }

        #region Append Interface
        public void AppendLine(string line)
        {
            sb.AppendLine(_indentStr + line);
        }

        public void BlankLine()
        {
            sb.AppendLine("");
        }
        #endregion
    }
}
