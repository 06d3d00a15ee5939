using System.Windows.Controls;

namespace Meltazo
{
    /// <summary>
    /// Lighting slider of the illumination page: a CTHSlider whose default range is the four
    /// levels named above it (Off, Low, Medium, High = 0..3, step 1).
    /// </summary>
    public class CTIlluminationSlider : CTHSlider
    {
        public CTIlluminationSlider() : base(Orientation.Horizontal)
        {
            MaxValue = 3;
            StepSize = 1;
        }
    }
}
