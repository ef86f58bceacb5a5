/*
 * Checks the helper layer on its own: keyframe graphs, animated base items, hotspots, parsing and
 * hashing utilities, and self-removing particle objects. Graphs are built with Add and
 * CalculatePercentages before Update or ProcessAnims reads them. Some facts create a Host first,
 * and the particle fact advances it with Frame and Wait. HotSpot reads the static Screen.height
 * set inside the test.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class HelpersTests
{
    [Fact]
    public void LinearGraphInterpolatesLoopsAndAsksForDeleteWhenFinished()
    {
        // The keys run from time 0 to 1000, with x going 0→10 and y going 0→20.
        // CalculatePercentages runs after the last Add and before any Update.
        Graph.CLinear graph = new Graph.CLinear();
        graph.Add(new Vector4(0, 0, 0, 0), 0);
        graph.Add(new Vector4(10, 20, 0, 1), 1000);
        graph.CalculatePercentages();
        Vector4 value = new Vector4();

        // Time 250 is 25% of the span, giving x 2.5 and y 5.
        graph.Update(250, ref value);
        Assert.Equal(2.5f, value.x);
        Assert.Equal(5f, value.y);
        // With looping on by default, time 1000 wraps to the first key, x 0, and the graph is not
        // marked for deletion.
        graph.Update(1000, ref value);
        Assert.Equal(0f, value.x);
        Assert.False(graph.Delete);

        // With looping off, a time past the end clamps to the last key, x 10, and the graph asks
        // to be deleted.
        graph.Loopable = false;
        graph.Update(1500, ref value);
        Assert.Equal(10f, value.x);
        Assert.True(graph.Delete);
        Assert.True(graph.Finished());

        // Clear keeps the Loopable setting, so the rebuilt 0→4 graph over 100 clamps at 4 for time
        // 150 instead of wrapping to 2.
        graph.Clear();
        graph.Add(new Vector4(0, 0, 0, 0), 0);
        graph.Add(new Vector4(4, 0, 0, 0), 100);
        graph.CalculatePercentages();
        graph.Update(150, ref value);
        Assert.Equal(4f, value.x);
    }

    [Fact]
    public void BaseitemAppliesItsTransformsAndDropsFinishedOnes()
    {
        new Host();
        Baseitem item = new Baseitem();
        // The fade runs 1→0 over 40 without looping; the move runs to (100, 50) over 80 and loops.
        Graph.CLinear fade = new Graph.CLinear { Loopable = false };
        fade.Add(new Vector4(1, 0, 0, 0), 0);
        fade.Add(new Vector4(0, 0, 0, 0), 40);
        item.Add(enums._TRANSFORM.Fade, fade);
        Graph.CLinear move = new Graph.CLinear();
        move.Add(new Vector4(0, 0, 0, 0), 0);
        move.Add(new Vector4(100, 50, 0, 0), 80);
        item.Add(enums._TRANSFORM.Position, move);
        Baseitem parent = new Baseitem { Position = new Vector2(10, 10) };
        item.SetParent(parent);

        // The expected values match 20 time units per call. The fade is halfway, at 0.5. The
        // move's 20/80 gives (25, 12.5), and adding the parent's (10, 10) makes the offset (35,
        // 22.5).
        item.ProcessAnims();
        Assert.Equal(0.5f, item.Alpha, 3);
        Assert.Equal(35f, item.m_TransformOffset.x, 3);
        Assert.Equal(22.5f, item.m_TransformOffset.y, 3);
        Assert.Equal(2, item.AnimCount);

        // A second call finishes the fade at 0, so the item drops that non-looping transform and
        // keeps only the move.
        item.ProcessAnims();
        Assert.Equal(0f, item.Alpha);
        Assert.Equal(1, item.AnimCount);
        Assert.Same(move, item.GetAnimType(enums._TRANSFORM.Position).m_Transform);
    }

    [Fact]
    public void HotSpotChecksFlippedRectsAndCircles()
    {
        // Checks flip y against Screen.height, so a screen point (x, y) is tested as (x, 1024 -
        // y).
        Screen.height = 1024;
        HotSpot spot = new HotSpot();
        // The rect covers x 10 to 110 and y 0 to 100, edges included. (10, 924) maps to (10, 100)
        // and (110, 1024) to (110, 0), both on the edge, while (50, 900) maps to y 124 and misses.
        spot.AddArea(new Rect(10, 0, 100, 100), false);
        Assert.True(spot.Check(10, 924, false));
        Assert.True(spot.Check(110, 1024, false));
        Assert.False(spot.Check(50, 900, false));

        // The circle sits at (100, 24) with radius 10. Screen y 1009 becomes 15, which is 9 from
        // the centre and inside; 1011 becomes 13, which is 11 away and outside.
        spot.AddCircle(100, 24, 10);
        Assert.True(spot.Check(100, 1009, false));
        Assert.False(spot.Check(100, 1011, false));

        // Once the type is switched to polygon, even (100, 24), the circle's centre and a point
        // inside the rect, is not a hit.
        spot.Type = HotSpot._TYPE.ePolygon;
        Assert.False(spot.Check(100, 1000, false));
    }

    [Fact]
    public void UtilParsesHashesShufflesAndConvertsPositions()
    {
        new Host();
        Assert.Equal(new Vector2(1.5f, -2f), Util.Parse2("1.5,-2"));
        Assert.Equal(new Vector3(1, 2, 3), Util.Parse3("1,2,3"));
        Assert.Equal(new Rect(1, 2, 3, 4), Util.ParseRect("1,2,3,4"));
        // Parse4 given three fields throws rather than filling a default.
        Assert.Throws<System.IndexOutOfRangeException>(() => Util.Parse4("1,2,3"));

        long first = 0, same = 0, other = 0;
        Util.Hash("grid.png", ref first);
        Util.Hash("grid.png", ref same);
        // The same name hashes the same each time, while swapping two letters changes the hash.
        Util.Hash("gird.png", ref other);
        Assert.Equal(first, same);
        Assert.NotEqual(first, other);

        List<int> numbers = new List<int> { 1, 2, 3, 4, 5 };
        // Shuffling works in place and returns the same list with the same members; a single item
        // comes back unchanged.
        List<int> shuffled = Util.ShuffleList(numbers, 10);
        Assert.Same(numbers, shuffled);
        Assert.Equal(new[] { 1, 2, 3, 4, 5 }, new SortedSet<int>(shuffled));
        List<int> single = new List<int> { 7 };
        Assert.Equal(new[] { 7 }, Util.ShuffleList(single, 3));

        Vector3 converted = new Vector3(0, 0, 9);
        // The origin maps to (-384, 512), and the z already held in the output, 9, is kept.
        Util.ConvertPosition(new Vector3(0, 0, 0), ref converted);
        Assert.Equal(new Vector3(-384, 512, 9), converted);
    }

    [Fact]
    public void ParticleObjectIsRemovedOnlyOnceItsParticlesHaveFinished()
    {
        Host host = new Host();
        GameObject sparks = new GameObject("Sparks");
        sparks.AddComponent<ParticleSystem>().duration = 0.1f;
        sparks.AddComponent<AutoDestroyParticleSystem>();
        new GameObject("Plain").AddComponent<AutoDestroyParticleSystem>();

        // After one frame the system with a 0.1 s duration still exists; 0.2 s later it is gone,
        // while the object with no particle system stays.
        host.Frame();
        Assert.NotNull(GameObject.Find("Sparks"));
        host.Wait(0.2f);
        Assert.Null(GameObject.Find("Sparks"));
        Assert.NotNull(GameObject.Find("Plain"));
    }
}
