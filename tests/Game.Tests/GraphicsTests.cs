/*
 * Checks the pixel and data utilities: cropping, circle stamping, distance fields, brush strokes
 * masked by a skipmap, colour quantizing and texture conversion, graph clustering, object pooling
 * with hints, and change detection. Each case builds a small input whose expected results can be
 * worked out by hand.
 */
using System.Collections.Generic;
using System.Linq;
using Beldero.Utils;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class GraphicsTests
	{
		/// <summary>
		/// W is opaque white and C fully transparent; the predicates below test alpha &gt; 0, so
		/// only W counts as filled.
		/// </summary>
		static readonly Color32 W = new Color32(255, 255, 255, 255), C = new Color32(0, 0, 0, 0);

		[Fact]
		public void CropOfOneRowShapeKeepsItsWidth()
		{
			EngineHost.Reset();
			var p = new Pixmap<Color32>(8, 6, C);
			for (int x = 2; x < 6; x++) p[x, 3] = W;
			IntRect r = p.CropRect(c => c.a > 0);
			// The rect's max is exclusive: the row at y 3 covering x 2 to 5 yields max (6, 4).
			Assert.Equal((2, 3, 6, 4), (r.xMinAbs, r.yMinAbs, r.xMaxAbs, r.yMaxAbs));
			p[1, 4] = W;
			// With the extra pixel at (1, 4), the opaque area spans x 1..5 and y 3..4, so Crop(0)
			// keeps a 5×2 pixmap holding the 4 + 1 opaque pixels.
			Pixmap<Color32> crop = p.Crop(0);
			Assert.Equal((5, 2), (crop.w, crop.h));
			Assert.Equal(5, crop.pixels.Count(c => c.a > 0));
		}

		[Fact]
		public void ApplyCircleTouchesOnlyTheCircleBox()
		{
			EngineHost.Reset();
			var p = new Pixmap<float>(20, 20, -1f);
			// Radius 3 around (10, 10) visits the 7×7 box, rewriting all 49 pixels with their
			// coverage a (≥ 0); the 25 fully inside get exactly 1, and the rest of the pixmap
			// keeps −1.
			p.ApplyCircle(10, 10, 3, 0, (x, y, v, a) => a);
			Assert.Equal(25, p.pixels.Count(v => v == 1f));
			Assert.Equal(49, p.pixels.Count(v => v >= 0f));
		}

		[Fact]
		public void DistanceFieldsMeasureToTheSeed()
		{
			EngineHost.Reset();
			var p = new Pixmap<Color32>(7, 5, C);
			p[3, 2] = W;
			Pixmap<Vector2i> vf = p.DistanceField(c => c.a > 0);
			Pixmap<float> ff = p.DistanceField((Color32 c) => c.a > 0 ? 0f : -1f);
			Pixmap<int> fi = p.DistanceField((Color32 c) => c.a > 0 ? 0 : -1);
			for (int y = 0; y < 5; y++)
				for (int x = 0; x < 7; x++)
				{
					int d2 = (x - 3) * (x - 3) + (y - 2) * (y - 2);
					// The vector field holds the offset from each pixel to the seed, and the
					// scalar fields hold its squared length: at (0, 0) that is (3, 2) and 13.
					Assert.Equal((3 - x, 2 - y), (vf[x, y].x, vf[x, y].y));
					Assert.Equal(d2, ff[x, y]);
					Assert.Equal(d2, fi[x, y]);
				}
		}

		[Fact]
		public void StrokeStepPaintsOnlyTheUncoveredColumn()
		{
			EngineHost.Reset();
			var painter = new PixmapPainter();
			var brush = new Pixmap<Color32>(3, 3, W);
			painter.SetBrush(brush);
			var canvas = new Pixmap<Color32>(12, 12, C);
			int painted = 0;
			painter.Move(5, 5);
			Assert.True(painter.IsStroke);
			brush.Blend(canvas, 4, 4, (s, d) => { painted++; return s; }, painter.Skipmap);
			Assert.Equal(9, painted);
			painter.Move(6, 5);
			painted = 0;
			// Moving one pixel right overlaps two of the columns already painted in this stroke,
			// so the skipmap leaves only the new column of 3 pixels, 12 painted in all.
			brush.Blend(canvas, 5, 4, (s, d) => { painted++; return s; }, painter.Skipmap);
			Assert.Equal(3, painted);
			Assert.Equal(12, canvas.pixels.Count(c => c.a > 0));
			painter.EndStroke();
			Assert.False(painter.IsStroke);
			// CircleBrush(5) is 5 pixels across, so [2, 2] is its opaque centre.
			Assert.Equal(W, PixmapPainter.CircleBrush(5)[2, 2]);
		}

		[Fact]
		public void SkipmapJumpsOverCoveredAndClearPixels()
		{
			EngineHost.Reset();
			var cache = new SkipmapCache(new Pixmap<Color32>(new[] { W, W, C }, 3, 1), 1, 1);
			// For the row W, W, C the clear pixel holds uint.MaxValue, and coordinate 5 returns
			// the very same array as coordinate 0.
			Assert.Equal(new uint[] { 0, 0, uint.MaxValue }, cache[0, 0]);
			Assert.Equal(new uint[] { 1, 0, uint.MaxValue }, cache[1, 0]);
			Assert.Same(cache[0, 0], cache[5, 0]);
		}

		[Fact]
		public void PaletteAndTextureConversions()
		{
			EngineHost.Reset();
			var p = new Pixmap<Color32>(1, 1, new Color32(200, 100, 50, 255));
			p.FloydSteinberg(TextureFormat.RGB565);
			byte[] b = p.ToBytes(TextureFormat.RGB565);
			// RGB565 puts red in the top 5 bits, green in the middle 6 and blue in the low 5, low
			// byte first. Here 200/255 × 31 ≈ 24.3 → 24, 100/255 × 63 ≈ 24.7 → 25, and 50/255 × 31
			// ≈ 6.1 → 6.
			Assert.Equal(24 << 11 | 25 << 5 | 6, b[0] | b[1] << 8);
			var f = new Pixmap<Color>(1, 1, new Color(0.5f, 0.5f, 0.5f, 0.5f));
			f.FloydSteinberg(TextureFormat.RGBA4444);
			// A 4444 channel has 16 levels, and 0.5 × 15 = 7.5 lands on level 8.
			Assert.Equal(8f / 15f, f[0, 0].r, 5);

			var q = new Pixmap<Color32>(new[] { W, C, new Color32(255, 0, 0, 255), W }, 2, 2);
			Texture2D tex = q.ToTexture();
			// Index 2 of a width-2 pixmap is x 0, y 1, so the texture keeps the pixmap's row
			// order; converting back to Color32 or Color pixmaps gives the same pixels.
			Assert.Equal(Color.red, tex.GetPixel(0, 1));
			Assert.Equal(q.pixels, ((Pixmap<Color32>)(Texture)tex).pixels);
			Assert.Equal(q.pixels, ((Pixmap<Color>)(Texture)tex).Convert(c => (Color32)c).pixels);
		}

		[Fact]
		public void ClusterizeGroupsLinkedEqualNodesAndCleanupDropsInvalid()
		{
			EngineHost.Reset();
			var g = new SimpleGraph<char>();
			var n = "aabba".Select(g.Add).ToList();
			for (int i = 1; i < n.Count; i++) n[i - 1].AddLink(n[i], true);
			// The chain a-a-b-b-a forms three runs of linked equal values, so there are three
			// clusters, and the middle run links to both neighbours.
			SimpleGraph<List<SimpleGraph<char>.Node>> clusters = g.ClusterizeData((x, y) => x == y);
			Assert.Equal(3, clusters.NodesCount);
			Assert.Equal(n[0].Cluster, n[1].Cluster);
			Assert.Equal(n[2].Cluster, n[3].Cluster);
			Assert.Equal(3, new[] { n[0].Cluster, n[2].Cluster, n[4].Cluster }.Distinct().Count());
			Assert.Equal(2, clusters.Nodes.Single(c => c.Data.Contains(n[2])).LinksCount);

			n[4].Valid = false;
			// Cleanup drops the invalidated last node together with its link, so n[3] stays linked
			// only to n[2].
			g.Cleanup();
			Assert.Equal(4, g.NodesCount);
			Assert.Equal(1, n[3].LinksCount);
			Assert.Null(g.Find('x'));
		}

		class Gate : Pool<object>.Gate
		{
			public int created;
			public override object Create(object args = null) { created++; return new object(); }
			public override object Show(object obj, object args = null, bool force = false) { return obj; }
		}

		[Fact]
		public void PoolTakesReleasesAndReusesWithHints()
		{
			EngineHost.Reset();
			var gate = new Gate();
			var pool = new Pool<object>(gate, "P", capacity: 1, fast: true);
			object a = pool.Take();
			Assert.Equal((1, 1), (gate.created, pool.countActive));
			// The first release stores a and returns null; a second release of the same object
			// hands it back instead of storing it again.
			Assert.Null(pool.Release(a));
			Assert.Same(a, pool.Release(a));
			Assert.Same(a, pool.Take());
			object b = pool.Take();
			Assert.Null(pool.Release(b));
			// After a is taken back out, the capacity-1 pool holds only b, and only two objects
			// were ever created.
			Assert.Equal((2, 1), (gate.created, pool.count));

			PoolManager.Instance.AddHint("capacity=2");
			// The "Named:" hint applies only to the pool of that name and overrides the bare hint
			// there, while Other gets capacity 2; both new pools are filled at creation.
			PoolManager.Instance.AddHint("Named:capacity=3");
			var named = new Pool<object>(new Gate(), "Named");
			var other = new Pool<object>(new Gate(), "Other");
			Assert.Equal((3, 3), (named.capacity, named.count));
			Assert.Equal(2, other.count);
		}

		[Fact]
		public void ChangeListenerFiresOnExactChange()
		{
			EngineHost.Reset();
			int fired = 0;
			Vector3 seen = Vector3.zero;
			ChangeListener<Vector3> l = null;
			l = new ChangeListener<Vector3>(() => { fired++; seen = l.saved; });
			// The first update stores the value without marking a change. Repeating the same
			// vector fires nothing, while a difference of one part in a million fires with changed
			// true and saved holding the new value.
			l.Update(Vector3.one);
			Assert.Equal((1, false), (fired, l.changed));
			l.Update(Vector3.one);
			Assert.Equal(1, fired);
			l.Update(Vector3.one * 1.000001f);
			Assert.Equal((2, true, Vector3.one * 1.000001f), (fired, l.changed, seen));
		}
	}
}
