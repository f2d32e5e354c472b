using System.Text;

namespace Sage.Xml
{
    /// <summary>
    /// The XML escapes of the five markup characters in plain text.
    /// </summary>
    public static class XmlStringEscape
    {
        /// <summary>
        /// Turns &amp;lt; &amp;gt; &amp;quot; &amp;apos; and &amp;amp; back into their characters;
        /// "&amp;amp;lt;" gives "&amp;lt;".
        /// </summary>
        public static string UnEscape(string text)
        {
            if (text == null)
            {
                return null;
            }
            StringBuilder builder = new StringBuilder(text);
            builder.Replace("&lt;", "<").Replace("&gt;", ">").Replace("&quot;", "\"").Replace("&apos;", "'");
            return builder.Replace("&amp;", "&").ToString();
        }
    }
}
