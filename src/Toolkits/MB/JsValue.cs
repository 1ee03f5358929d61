/*
 * Immutable wrapper of a 64-bit engine value; UndefinedValue calls into the engine DLL, so it
 * needs that DLL to be loadable.
 */
namespace NortaRix.Lib.WPF.Toolkits.MB
{
    /// <summary>
    /// 引擎的JavaScript值（jsValue，64位）
    /// </summary>
    public struct JsValue
    {
        public JsValue(long value)
        {
            Value = value;
        }

        public long Value { get; }

        /// <summary>
        /// 引擎的undefined值
        /// </summary>
        public static JsValue UndefinedValue()
        {
            return new JsValue(MiniblinkApi.jsUndefined());
        }
    }
}
