/*
 * Checks how a chaining style derives arc and line limits from its segments. Angle parameters
 * given as 30 and 90 come back as π/6 and π/2, so the style reports angles in radians.
 */
using System;
using Autodesk.Factory.Core.AssetChaining;
using Xunit;

public class ChainingStyleTests
{
    static SegmentParameter P(string name, double min, double max) => new SegmentParameter { Name = name, InternalMinValue = min, InternalMaxValue = max };

    [Fact]
    public void ArcTurnsComeFromTheStylesFirstTurnSegment()
    {
        var style = new ChainingStyle();
        style.ChainSegments.Add(new StraightSegment { SegmentParameters = { P("Length", 50, 500) } });
        // With only a straight segment there are no arcs and no minimum arc angle.
        Assert.False(style.AllowArcSegments());
        Assert.Null(style.GetArcMinimumAngle());

        style.ChainSegments.Add(new ArcTurnSegment { SegmentParameters = { P("Radius", 100, 300), P("Angle", 30, 90) } });
        style.ChainSegments.Add(new StraightTurnSegment { SegmentParameters = { P("Length", 20, 20) } });
        // A straight turn segment added after the arc one leaves UseStraightTurn false, because
        // the arc is the first turn segment.
        Assert.True(style.AllowArcSegments() && !style.UseStraightTurn);
        // For a turn of π/2 at the minimum radius 100, the deduction is 100·tan(π/4) = 100: the
        // radius times the tangent of half the turn.
        Assert.Equal(100 * Math.Tan(Math.PI / 4), style.GetArcTurnDeduction(Math.PI / 2), 9);
        Assert.Equal(Math.PI / 6, style.GetArcMinimumAngle().Value, 9);
        Assert.Equal(Math.PI / 2, style.GetArcMaximumAngle().Value, 9);
        // 50 is the straight segment's Length minimum, and 20 is the straight turn's fixed length.
        Assert.Equal(50, style.GetLineMinimumLength());
        Assert.Equal(20, style.GetStraightTurnDeduction());
    }
}
