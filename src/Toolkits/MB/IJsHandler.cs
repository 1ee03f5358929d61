/*
 * Contract for running script in the page or in a given frame, returning engine values, and for
 * getting the global execution state of either.
 */
using System;

namespace NortaRix.Lib.WPF.Toolkits.MB
{
    /// <summary>
    /// 执行JavaScript的接口
    /// </summary>
    public interface IJsHandler
    {
        JsValue RunJS(string javaScript);

        JsValue RunJsByFrame(IntPtr frameId, string javaScript, bool isInClosure = false);

        IntPtr GlobalExec();

        IntPtr GetGlobalExecByFrame(IntPtr frameId);
    }
}
