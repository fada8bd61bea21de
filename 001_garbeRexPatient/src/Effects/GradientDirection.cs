/*
 * Same members as the Controls gradient enum, but a distinct type.
 */
using Xamarin.Forms;

namespace garbeRex.Patient.Effects
{
    public enum GradientDirection
    {
        LeftToRightDiagonal,
        RigthToLeftDiagonal,
        Horizontal,
        Vertical
    }
}
