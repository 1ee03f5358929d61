/*
 * Mouse wheel direction, with None as the zero default.
 */
namespace NortaRix.Lib.WPF.Models
{
    /// <summary>
    /// 鼠标滚轮方向
    /// </summary>
    public enum WheelDirection
    {
        None = 0,
        Up = 1,
        Down = 2,
    }
}
