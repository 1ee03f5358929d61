/*
 * Interpolates linearly from Color1 at range 0 to Color2 at range 1 on all four channels, alpha
 * included. Each setter recomputes the cached channel differences, so GetColor only scales them.
 */
using System.Windows.Media;

namespace NortaRix.Lib.WPF.Toolkits
{
    public class ColorRange
    {
        /// <summary>
        /// Differences of Color1 minus Color2 in A, R, G, B order, each between -255 and 255.
        /// </summary>
        readonly int[] _subColorArr = new int[4] {0, 0, 0, 0};
        Color _color1;

        public Color Color1 { get => _color1; set
            {
                _color1 = value;
                Update();
            } }

        Color _color2;

        public Color Color2 { get => _color2; set
            {
                _color2 = value;
                Update();
            } }

        void Update()
        {
            _subColorArr[0] = Color1.A - Color2.A;
            _subColorArr[1] = Color1.R - Color2.R;
            _subColorArr[2] = Color1.G - Color2.G;
            _subColorArr[3] = Color1.B - Color2.B;
        }

        public Color GetColor(double range)
        {
            // Outside 0 to 1 the result is default, transparent black. Example: R going from 200
            // to 100 at range 0.3 gives 200 - 100 * 0.3 = 170; the byte cast truncates any
            // fraction.
            if (range < 0 || range > 1) return default;
            return Color.FromArgb((byte)(_color1.A - (_subColorArr[0] * range)), (byte)(_color1.R - (_subColorArr[1] * range)), (byte)(_color1.G - (_subColorArr[2] * range)), (byte)(_color1.B - (_subColorArr[3] * range)));
        }
    }
}
