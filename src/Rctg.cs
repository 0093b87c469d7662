/*
 * Axis-aligned rectangle stored as its x range then its y range.
 */
namespace GameSnake
{
    public record Rctg(double X1, double X2, double Y1, double Y2);
}
