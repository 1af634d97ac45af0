/*
 * Lists the anchor corners and centre for automatic watermark placement.
 */
namespace LordaTor.DrawingUtility
{
    public enum WatermarkPosition
    {
        TopLeft = 1,
        TopRight = 2,
        Center = 3,
        BottomRight = 4,
        BottomLeft = 5
    }
}
