// Stand-in (see Arc.cs): the unit of Arc.ArcThickness, as in Blend's Microsoft.Expression.Drawing.
namespace Microsoft.Expression.Media
{
    public enum UnitType
    {
        Pixel,
        Percent
    }
}
