/*
 * Immutable pair of a tag name and its text; ToString prints "<name>" when text is null or empty,
 * else "<name> text", e.g. ("p", "hi") gives "<p> hi".
 */
namespace NortaRix.Lib.WPF.Toolkits
{
    /// <summary>
    /// Html标签：名称及其文本
    /// </summary>
    internal class HtmlTag
    {
        private readonly string name;
        private readonly string text;

        public HtmlTag(string name, string text)
        {
            this.name = name;
            this.text = text;
        }

        public override string ToString()
        {
            return string.IsNullOrEmpty(text) ? $"<{name}>" : $"<{name}> {text}";
        }
    }
}
