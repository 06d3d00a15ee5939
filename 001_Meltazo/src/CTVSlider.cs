using System.Windows.Controls;

namespace Meltazo
{
    /// <summary>
    /// Vertical slider of the EQ bands and the VoiceFX parameters: the same control as CTHSlider,
    /// standing upright.
    /// </summary>
    public class CTVSlider : CTHSlider
    {
        public CTVSlider() : base(Orientation.Vertical)
        {
        }
    }
}
