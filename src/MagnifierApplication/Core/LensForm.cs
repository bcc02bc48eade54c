/*
 * Declares the lens outline choices and the sharp-or-smooth drawing choice.
 */
using System.Windows.Forms;

namespace MagnifierApplication.Core
{
    public enum LensShape
    {
        Circle,
        Square
    }

    public enum RenderingMode
    {
        Sharp,
        Smooth
    }
}
