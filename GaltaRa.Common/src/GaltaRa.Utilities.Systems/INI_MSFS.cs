namespace GaltaRa.Utilities.Systems
{
    /// <summary>
    /// An MSFS .cfg file. Its values may stand in quotes and carry a trailing comment, e.g.
    /// title = "Airbus A320" ; variation name. Values are read without both; text values are written
    /// in quotes.
    /// </summary>
    public class INI_MSFS : INI
    {
        public INI_MSFS(string path) : base(path)
        {
        }

        public override object this[string section, string key]
        {
            get
            {
                object value = base[section, key];
                if (value == null)
                    return null;
                string text = value.ToString();
                if (text.StartsWith("\""))
                {
                    int end = text.IndexOf('"', 1);
                    return end < 0 ? text.Substring(1) : text.Substring(1, end - 1);
                }
                int comment = text.IndexOf(';');
                return (comment < 0 ? text : text.Substring(0, comment)).Trim();
            }
            set
            {
                base[section, key] = value is string && !double.TryParse((string)value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out _) ? "\"" + value + "\"" : value;
            }
        }
    }
}
