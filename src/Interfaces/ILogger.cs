/*
 * Logging contract with two fatal-error forms, by exception or by message text, and one
 * informational form, each carrying a title.
 */
using System;

namespace NortaRix.Lib.WPF.Interfaces
{
    /// <summary>
    /// 日志接口，由应用通过UIHelper.Initialize传入
    /// </summary>
    public interface ILogger
    {
        void LogFatal(Exception ex, string title);

        void LogFatal(string error, string title);

        void LogInfo(string info, string title);
    }
}
