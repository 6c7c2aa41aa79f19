/*
 * Six signed transform axes, each positive direction listed before its negative.
 */
namespace RLD
{
    public enum TransformAxis
    {
        PositiveX,
        NegativeX,
        PositiveY,
        NegativeY,
        PositiveZ,
        NegativeZ
    }
}
