/*
 * Direction a gradient runs in: two diagonals, horizontal or vertical.
 */
namespace garbeRex.Patient.Controls
{
    public enum GradientDirection
    {
        LeftToRightDiagonal,
        RigthToLeftDiagonal,
        Horizontal,
        Vertical
    }
}
