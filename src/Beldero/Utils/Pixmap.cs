/*
 * Stores a w-by-h grid of T in one row-major array, where (x, y) lives at index x + y * w, and
 * builds operations on it. These are loops over the whole image or a region that fill, map, filter
 * or visit pixels, nearest-neighbour resampling, clipped row copies between pixmaps,
 * skipmap-driven painting, bounding-box cropping, thinning to a skeleton and a feathered circle
 * filter. Most region operations clip the requested rectangle against the image before touching
 * the array. Fill, Apply, Resize, Blit and ApplyCircle write in place; Convert, Resized,
 * Subregion, Extract, Crop and Skeleton return new pixmaps.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Beldero.Utils
{
	public class Pixmap<T>
	{
		/// <summary>
		/// Row-major storage whose length must be at least w * h, because count and every loop use
		/// w * h rather than the array length.
		/// </summary>
		public T[]	pixels;
		public int	w;
		public int	h;

		//-------------------------------------------------------------------------------------
		//  Constructors
		//-------------------------------------------------------------------------------------

		public Pixmap()
			: this(null, 0, 0)
		{
		}

		/// <summary>
		/// Allocates w * h pixels left at default(T).
		/// </summary>
		public Pixmap(int w, int h)
			: this(new T[w * h], w, h)
		{
		}

		public Pixmap(int w, int h, T value)
		{
			this.w	= w;
			this.h	= h;
			pixels	= new T[w * h];

			for(int i = 0, count = this.count; i < count; i++)
				pixels[i] = value;
		}

		/// <summary>
		/// Wraps the given array as is, so writes through this pixmap and through the caller's
		/// array reach the same storage.
		/// </summary>
		public Pixmap(T[] pixels, int w, int h)
		{
			this.w		= w;
			this.h		= h;
			this.pixels	= pixels;
		}

		//-------------------------------------------------------------------------------------
		//  Properties and index get/set
		//-------------------------------------------------------------------------------------

		public Vector2i size { get { return new Vector2i(w, h); } }
		public int count { get { return w * h; } }
		/// <summary>
		/// The setters change only the stored dimension; pixels keeps its length and contents, so
		/// existing data is read with the new row stride afterwards.
		/// </summary>
		public int width { get { return w; } set { w = value; } }
		public int height { get { return h; } set { h = value; } }

		/// <summary>
		/// No bounds check; use Get or Set for coordinates that may lie outside the image.
		/// </summary>
		public T this[int x, int y]
		{
			get { return pixels[x + y * w]; }
			set { pixels[x + y * w] = value; }
		}

		/// <summary>
		/// Returns outside for any coordinate beyond the image instead of reading the array.
		/// </summary>
		public T Get(int x, int y, T outside)
		{
			if(x < 0 || x >= w || y < 0 || y >= h)
				return outside;

			return pixels[x + y * w];
		}

		/// <summary>
		/// Writes to coordinates outside the image are dropped without notice.
		/// </summary>
		public void Set(int x, int y, T value)
		{
			if(x < 0 || x >= w || y < 0 || y >= h)
				return;

			pixels[x + y * w] = value;
		}

		public int ToIndex(int x, int y)
		{
			return x + y * w;
		}

		public int ToIndex(Vector2i p)
		{
			return p.x + p.y * w;
		}

		/// <summary>
		/// Reverses ToIndex: with w = 10, i = 37 gives x = 7 and y = (37 - 7) / 10 = 3.
		/// </summary>
		public Vector2i ToPoint(int i)
		{
			int x = i % w;
			int y = (i - x) / w;
			return new Vector2i(x, y);
		}

		public void ToPoint(int i, out int x, out int y)
		{
			x = i % w;
			y = (i - x) / w;
		}

		//-------------------------------------------------------------------------------------
		//  Batch operations & Iterators
		//-------------------------------------------------------------------------------------

		public Pixmap<T> Copy()
		{
			// Allocates a fresh array and copies count elements, so the copy shares no storage
			// with this pixmap.
			var copy = new Pixmap<T>(w, h);
			Array.Copy(pixels, copy.pixels, count);
			return copy;
		}

		public void Clear()
		{
			Fill(default(T));
		}

		public void Fill(T v)
		{
			for(int i = 0, count = this.count; i < count; i++)
				pixels[i] = v;
		}

		/// <summary>
		/// filler receives the linear index, not coordinates.
		/// </summary>
		public void Fill(Func<int, T> filler)
		{
			for(int i = 0, count = this.count; i < count; i++)
				pixels[i] = filler(i);
		}

		public void Fill(Func<int, int, T> filler)
		{
			for(int y = 0; y < h; y++)
			{
				int line = y * w;

				for(int x = 0; x < w; x++)
				{
					int i = x + line;
					pixels[i] = filler(x, y);
				}
			}
		}

		/// <summary>
		/// Each Convert overload returns a new pixmap and leaves this one unchanged.
		/// </summary>
		public Pixmap<T2> Convert<T2>(Func<T, T2> converter)
		{
			var output = new Pixmap<T2>(w, h);

			for(int i = 0, count = this.count; i < count; i++)
				output.pixels[i] = converter(pixels[i]);

			return output;
		}

		public Pixmap<T2> Convert<T2>(Func<int, T, T2> converter)
		{
			var output = new Pixmap<T2>(w, h);

			for(int i = 0, count = this.count; i < count; i++)
				output.pixels[i] = converter(i, pixels[i]);

			return output;
		}

		public Pixmap<T2> Convert<T2>(Func<int, int, T, T2> converter)
		{
			var output = new Pixmap<T2>(w, h);

			for(int y = 0; y < h; y++)
			{
				int line = y * w;

				for(int x = 0; x < w; x++)
				{
					int i = x + line;
					output.pixels[i] = converter(x, y, pixels[i]);
				}
			}

			return output;
		}

		/// <summary>
		/// The output has the region's size, and output (0, 0) maps to source (xMinAbs, yMinAbs).
		/// Source pixels beyond the image are replaced by outside, but converter still receives the
		/// real, possibly negative, source coordinates.
		/// </summary>
		public Pixmap<T2> Convert<T2>(Func<int, int, T, T2> converter, IntRect region, T outside)
		{
			int rx	= region.xMinAbs;
			int ry	= region.yMinAbs;
			int rw	= region.wAbs;
			int rh	= region.hAbs;

			var output = new Pixmap<T2>(rw, rh);

			for(int y = 0; y < rh; y++)
			{
				int srcY	= y + ry;
				int srcLine	= srcY * w;
				int dstLine	= y * rw;

				for(int x = 0; x < rw; x++)
				{
					int srcX	= x + rx;
					int srcI	= srcX + srcLine;
					int dstI	= x + dstLine;

					if(srcX >= 0 && srcX < w &&
						srcY >= 0 && srcY < h)
					{
						output.pixels[dstI] = converter(srcX, srcY, pixels[srcI]);
					}
					else
					{
						output.pixels[dstI] = converter(srcX, srcY, outside);
					}
				}
			}

			return output;
		}

		public void Apply(Func<T, T> filter)
		{
			for(int i = 0, count = this.count; i < count; i++)
				pixels[i] = filter(pixels[i]);
		}

		public void Apply(Func<int, T, T> filter)
		{
			for(int i = 0, count = this.count; i < count; i++)
				pixels[i] = filter(i, pixels[i]);
		}

		public void Apply(Func<int, int, T, T> filter)
		{
			for(int y = 0; y < h; y++)
			{
				int line = y * w;

				for(int x = 0; x < w; x++)
				{
					int i = x + line;
					pixels[i] = filter(x, y, pixels[i]);
				}
			}
		}

		/// <summary>
		/// Clamps the region to the image first, so parts of it outside 0..w or 0..h are skipped
		/// rather than read; xMaxAbs and yMaxAbs act as exclusive bounds.
		/// </summary>
		public void Apply(Func<int, int, T, T> filter, IntRect region)
		{
			int xMin	= Mathf.Max(0, region.xMinAbs);
			int yMin	= Mathf.Max(0, region.yMinAbs);
			int xMax	= Mathf.Min(w, region.xMaxAbs);
			int yMax	= Mathf.Min(h, region.yMaxAbs);

			for(int y = yMin; y < yMax; y++)
			{
				int line = y * w;

				for(int x = xMin; x < xMax; x++)
				{
					int i = x + line;
					pixels[i] = filter(x, y, pixels[i]);
				}
			}
		}

		public void Scan(Action<T> scanner)
		{
			for(int i = 0, count = this.count; i < count; i++)
				scanner(pixels[i]);
		}

		public void Scan(Action<int, T> scanner)
		{
			for(int i = 0, count = this.count; i < count; i++)
				scanner(i, pixels[i]);
		}

		public void Scan(Action<int, int, T> scanner)
		{
			for(int y = 0; y < h; y++)
			{
				int line = y * w;

				for(int x = 0; x < w; x++)
				{
					int i = x + line;
					scanner(x, y, pixels[i]);
				}
			}
		}

		/// <summary>
		/// Uses the same clamping as the region overload of Apply, but only reads the pixels.
		/// </summary>
		public void Scan(Action<int, int, T> scanner, IntRect region)
		{
			int xMin	= Mathf.Max(0, region.xMinAbs);
			int yMin	= Mathf.Max(0, region.yMinAbs);
			int xMax	= Mathf.Min(w, region.xMaxAbs);
			int yMax	= Mathf.Min(h, region.yMaxAbs);

			for(int y = yMin; y < yMax; y++)
			{
				int line = y * w;

				for(int x = xMin; x < xMax; x++)
				{
					int i = x + line;
					scanner(x, y, pixels[i]);
				}
			}
		}

		//-------------------------------------------------------------------------------------
		//  Resampling
		//-------------------------------------------------------------------------------------

		public Pixmap<T> Resized(int w_new, int h_new, bool keep_aspect = false)
		{
			// Nearest-neighbour sampling with no interpolation.
			float factor;

			// keep_aspect shrinks one requested side so the image fits inside w_new by h_new. For
			// example, a 200x100 pixmap asked for 100x100 gets factor min(0.5, 1) = 0.5 and
			// becomes 100x50.
			if(keep_aspect)
			{
				factor	= Mathf.Min((float)w_new / (float)w, (float)h_new / (float)h);
				w_new	= (int)(w * factor);
				h_new	= (int)(h * factor);
			}

			var output		= new Pixmap<T>(w_new, h_new);
			var output_pixels	= output.pixels;

			for(int y_new = 0; y_new < h_new; y_new++)
			{
				int index_new	= y_new * w_new;
				// Integer division picks the source row y_new * h / h_new; for example, h = 4,
				// h_new = 2 and y_new = 1 give source row 2.
				int index_line	= y_new * h / h_new * w;

				for(int x_new = 0; x_new < w_new; x_new++)
				{
					int index_px_new	= x_new + index_new;
					int index_px		= x_new * w / w_new + index_line;

					output_pixels[index_px_new] = pixels[index_px];
				}
			}

			return output;
		}

		/// <summary>
		/// Replaces this pixmap's array and size with the resampled result. A requested size equal
		/// to the current one returns early, even when keep_aspect is set.
		/// </summary>
		public void Resize(int w_new, int h_new, bool keep_aspect = false)
		{
			if(w_new == w && h_new == h)
				return;

			Pixmap<T> output	= Resized(w_new, h_new, keep_aspect);
			this.pixels			= output.pixels;
			this.w				= output.w;
			this.h				= output.h;
		}

		/// <summary>
		/// Copies the rectangle into a new pixmap of the rectangle's size, and any part of it lying
		/// outside the image stays default(T). Example: w = 10 and a 5x3 rect at (-2, 1) give xMin
		/// = 0 and xMax = 3, a source start of 10 and a destination start of 2, with three pixels
		/// per row over three rows.
		/// </summary>
		public Pixmap<T> Subregion(IntRect rect)
		{
			int rx			= rect.xMinAbs;
			int ry			= rect.yMinAbs;
			int rw			= rect.wAbs;
			int rh			= rect.hAbs;
			T[] dst_pixels	= new T[rw * rh];

			int xMin	= Mathf.Max(rx, 0);
			int yMin	= Mathf.Max(ry, 0);
			int xMax	= Mathf.Min(rx + rw, w);
			int yMax	= Mathf.Min(ry + rh, h);

			int src_index	= xMin + yMin * w;
			int dst_index	= xMin - rx + (yMin - ry) * rw;
			int copy_count	= xMax - xMin;
			// src_end sits on column xMin of row yMax, so the loop ends after yMax - yMin rows as
			// src_index steps by w.
			int src_end		= xMin + yMax * w;

			while(src_index < src_end)
			{
				Array.Copy(pixels, src_index, dst_pixels, dst_index, copy_count);
				src_index	+= w;
				dst_index	+= rw;
			}

			return new Pixmap<T>(dst_pixels, rw, rh);
		}

		/// <summary>
		/// Copies pixmap into this one with its top-left corner at (x, y), clipped to this image
		/// row by row; a negative x or y skips the source's leading columns or rows.
		/// </summary>
		public void Blit(Pixmap<T> pixmap, int x, int y)
		{
			int w2		= pixmap.w;
			int h2		= pixmap.h;
			int intxMin	= Mathf.Max(x, 0);
			int intyMin	= Mathf.Max(y, 0);
			int intxMax	= Mathf.Min(x + w2, w);
			int intyMax	= Mathf.Min(y + h2, h);

			int xMin		= intxMin - x;
			int yMin		= intyMin - y;
			int yMax		= yMin + (intyMax - intyMin);

			int src_index	= xMin + yMin * w2;
			int dst_index	= intxMin + intyMin * w;
			int copy_count	= intxMax - intxMin;
			int src_end		= xMin + yMax * w2;

			while(src_index < src_end)
			{
				Array.Copy(pixmap.pixels, src_index, pixels, dst_index, copy_count);
				src_index	+= w2;
				dst_index	+= w;
			}
		}

		/// <summary>
		/// Combines each overlapping source pixel with the destination pixel through operation and
		/// stores the result in dst, reusing Paint's clipping and skipmap handling.
		/// </summary>
		public void Blend<T2>(
			Pixmap<T2>		dst,
			int				ofsX,
			int				ofsY,
			Func<T, T2, T2>	operation,
			uint[]			skipmap = null)
		{
			T2[] dst_pixels = dst.pixels;

			Paint(dst, ofsX, ofsY,
				(i, i_line) => { dst_pixels[i_line] = operation(pixels[i], dst_pixels[i_line]); },
				skipmap);
		}

		/// <summary>
		/// Places this pixmap at (ofsX, ofsY) in dst and calls operation(sourceIndex,
		/// destinationIndex) for each overlapping pixel, where sourceIndex = (y - ofsY) * w + (x -
		/// ofsX) and destinationIndex = y * dst.w + x.
		/// </summary>
		public void Paint<T2>(
			Pixmap<T2>		dst,
			int				ofsX,
			int				ofsY,
			Action<int, int>	operation,
			uint[]			skipmap = null)
		{
			int	dst_w, dst_h,
				xMin, yMin, xMax, yMax,
				src_index, dst_index, dst_line;

			dst_w	= dst.w;
			dst_h	= dst.h;
			// The overlap is in destination coordinates: dst intersected with this pixmap shifted
			// by the offset.
			xMin	= Mathf.Max(0, ofsX);
			yMin	= Mathf.Max(0, ofsY);
			xMax	= Mathf.Min(dst_w, ofsX + this.w);
			yMax	= Mathf.Min(dst_h, ofsY + this.h);

			//-------------------------------------------------------------------
			//  Render without skipmap
			//-------------------------------------------------------------------

			if(skipmap == null)
			{
				for(int y = yMin; y < yMax; y++)
				{
					int dest_current_row	= y * dst_w;
					// Adding x to this gives the source index, since (y - ofsY) * w + x - ofsX.
					int ofs_current_row		= (y - ofsY) * this.w - ofsX;

					for(int x = xMin; x < xMax; x++)
						operation(x + ofs_current_row, x + dest_current_row);
				}

				return;
			}

			//-------------------------------------------------------------------
			//  Render with skipmap
			//-------------------------------------------------------------------

			for(int y = yMin; y < yMax; y++)
			{
				int dest_current_row	= y * dst_w;
				int ofs_current_row		= (y - ofsY) * this.w - ofsX;

				for(int x = xMin; x < xMax;)
				{
					int			pixel_line_index	= x + ofs_current_row;
					// skipmap is indexed like this pixmap's pixels. An entry of 0 paints, 1 skips
					// one pixel and uint.MaxValue ends the whole call. Any other entry packs a
					// signed column jump in its low 16 bits and a signed row jump in its high 16
					// bits.
					uint		skipmap_entry		= skipmap[pixel_line_index];

					switch(skipmap_entry)
					{
						case 0: // visible pixel
						operation(pixel_line_index, x + dest_current_row);
						x++;
						break;

						case 1: // self alpha == 0
						x++;
						break;

						case uint.MaxValue: // requested to stop painting
						return;

						default: // skip
						{
							// Example: entry 0x00010003 gives dx = 3 and dy = 1, moving three
							// columns right and one row down; the casts through short let 0xFFFF
							// mean -1.
							int dx = (short)(skipmap_entry & 0x0000ffff);
							int dy = (short)(skipmap_entry >> 16);

							x += dx;

							// After a row jump both row bases are recomputed, and a jump to or
							// past yMax ends painting.
							if(dy != 0)
							{
								y += dy;
								if(y >= yMax)
									return;

								dest_current_row	= y * dst_w;
								ofs_current_row		= (y - ofsY) * this.w - ofsX;
							}

							// x is clamped back to xMin so a negative dx cannot leave the overlap.
							// If x reached xMax, the switch breaks and the for condition moves on
							// to the next row.
							if(x < xMax)
							{
								if(x < xMin)
									x = xMin;

								continue; // continue without incrementing x again (skipmap moves it for us already)
							}

							break;
						}
					}
				}
			}
		}

		//-----------------------------------------------------------------------------
		//  Extract & Crop
		//-----------------------------------------------------------------------------

		public Pixmap<T> Extract(IntRect rect)
		{
			// Blitting this with the negated rect origin puts the rect's corner at result (0, 0).
			// Areas of the rect outside this pixmap stay default(T), or background in the overload
			// below.
			var result = new Pixmap<T>(rect.wAbs, rect.hAbs);
			result.Blit(this, -rect.xMinAbs, -rect.yMinAbs);
			return result;
		}

		public Pixmap<T> Extract(IntRect rect, T background)
		{
			var result = new Pixmap<T>(rect.wAbs, rect.hAbs, background);
			result.Blit(this, -rect.xMinAbs, -rect.yMinAbs);
			return result;
		}

		/// <summary>
		/// Finds the bounding box of pixels matching predicate in four scans, each stopping at its
		/// first match: rows from the top, rows from the bottom, then columns from the left and
		/// from the right, limited to the rows found. Both maxima are incremented once after the
		/// scans, before Crop hands the rect to Subregion.
		/// </summary>
		public IntRect CropRect(Predicate<T> predicate)
		{
			var AABB = new IntRect();
			int xMin, yMin, xMax, yMax;
			bool found;

			//-------------------------------------------------------------------
			//  Top
			//-------------------------------------------------------------------

			found = false;

			for(int y = 0; y < h && !found; y++)
			{
				int line = y * this.w;

				for(int x = 0; x < this.w; x++)
				{
					if(predicate(pixels[x + line]))
					{
						AABB.Encapsulate(x, y);
						found = true;
						break;
					}
				}
			}

			yMax	= AABB.yMax;

			//-------------------------------------------------------------------
			//  Bottom
			//-------------------------------------------------------------------

			found = false;

			// Stops above the top row already found, so that row is not scanned again from the
			// bottom.
			for(int y = this.h - 1; y > yMax && !found; y--)
			{
				int line = y * this.w;

				for(int x = this.w - 1; x >= 0; x--)
				{
					if(predicate(pixels[x + line]))
					{
						AABB.Encapsulate(x, y);
						found = true;
						break;
					}
				}
			}

			//-------------------------------------------------------------------
			//  Left
			//-------------------------------------------------------------------

			xMin	= AABB.xMin;
			yMin	= AABB.yMin;
			yMax	= AABB.yMax;

			found = false;

			for(int x = 0; x < xMin && !found; x++)
			{
				for(int y = yMax; y > yMin; y--)
				{
					if(predicate(pixels[x + y * this.w]))
					{
						AABB.Encapsulate(x, y);
						found = true;
						break;
					}
				}
			}

			//-------------------------------------------------------------------
			//  Right
			//-------------------------------------------------------------------

			xMax	= AABB.xMax;
			yMin	= AABB.yMin;
			yMax	= AABB.yMax;

			found = false;

			for(int x = this.w - 1; x > xMax && !found; x--)
			{
				for(int y = yMin; y <= yMax; y++)
				{
					if(predicate(pixels[x + y * this.w]))
					{
						AABB.Encapsulate(x, y);
						found = true;
						break;
					}
				}
			}

			AABB.xMax++;
			AABB.yMax++;

			return AABB;
		}

		public Pixmap<T> Crop(Predicate<T> predicate)
		{
			return Subregion(CropRect(predicate));
		}

		//-------------------------------------------------------------------------------------
		//  Misc operations
		//-------------------------------------------------------------------------------------

		public Pixmap<Vector2i> DistanceField(Predicate<T> predicate)
		{
			var result = new Pixmap<Vector2i>(w, h);

			result.DistanceTransform(this, predicate, 0, 0);

			return result;
		}

		public Pixmap<int> DistanceField(Func<T, int> conversion)
		{
			var result = new Pixmap<int>(w, h);

			result.DistanceTransform(this, conversion);

			return result;
		}

		public Pixmap<float> DistanceField(Func<T, float> conversion)
		{
			var result = new Pixmap<float>(w, h);

			result.DistanceTransform(this, conversion);

			return result;
		}

		//-------------------------------------------------------------------------------------
		//  Skeleton
		//-------------------------------------------------------------------------------------
		//  Iteratively thins the shape until no more pixels can be removed.
		//-------------------------------------------------------------------------------------

		public Pixmap<byte> Skeleton(Predicate<T> predicate, bool trim = true, int max_iterations = -1)
		{
			var			contents		= new Pixmap<byte>(w, h);
			var			contents_clone	= new Pixmap<byte>(w, h);


			// Holds the indices of pixels still in the shape; pixels found cleared are dropped
			// from this list so later passes visit fewer entries.
			int[]		active			= new int[w * h];
			int			activeCount		= 0;

			//-------------------------------------
			//  Classify initial pixel properties
			//-------------------------------------

			for(int Index = 0, Count = count; Index < Count; Index++)
			{
				byte IsSelf		= (byte)(predicate(pixels[Index]) ? 1 : 0);

				contents.pixels[Index]			= IsSelf;
				contents_clone.pixels[Index]	= IsSelf;

				if(IsSelf != 0)
				{
					active[activeCount]	= Index;
					activeCount++;
				}
			}

			//-------------------------------------------
			//  Use skeletonization to thin things out.
			//-------------------------------------------

			if (max_iterations < 0)
				max_iterations = int.MaxValue;

			bool alternate	= false;
			bool somethingDeleted	= true;

			// contents holds the previous pass's state and is only read here. Decisions go to
			// contents_clone and are copied back after the pass, so deleting one pixel does not
			// change its neighbours' tests in the same pass.
			for(int Iteration = 0; somethingDeleted && Iteration < max_iterations; Iteration++)
			{
				somethingDeleted	= false;

				//-------------------------
				//  Render active pixels
				//-------------------------

				for(int ActiveIndex = activeCount - 1; ActiveIndex >= 0; ActiveIndex--)
				{
					int Index = active[ActiveIndex];
					int x = Index % w, y = (Index - x) / w;

					// If pixel is not SELF, then remove it from the active list,
					// as well as making sure it is leftAlone.

					var self = contents[x, y];

					if(self == 0)
					{
						contents_clone[x, y] = self;

						if(activeCount > 0)
						{
							// Removes the entry by shifting the tail left; walking the list
							// backwards keeps the entries not yet visited, at lower positions, in
							// place.
							Array.Copy(active, ActiveIndex + 1, active, ActiveIndex, activeCount - ActiveIndex - 1);
							activeCount--;
						}

						continue;
					}

					// Count Neighbors of Pixel marked as self
					//
					// Col -1 +0 +1
					// Row +-+-+-+
					// +1  |1|2|3|
					// +0  |0|P|4|
					// -1  |7|6|5|
					// +-+-+-+-+-+

					byte A0, A1, A2, A3, A4, A5, A6, A7;
					A0 = contents.Get(x - 1, y + 0, 0);
					A1 = contents.Get(x - 1, y + 1, 0);
					A2 = contents.Get(x + 0, y + 1, 0);
					A3 = contents.Get(x + 1, y + 1, 0);
					A4 = contents.Get(x + 1, y + 0, 0);
					A5 = contents.Get(x + 1, y - 1, 0);
					A6 = contents.Get(x + 0, y - 1, 0);
					A7 = contents.Get(x - 1, y - 1, 0);

					//-------------------------------------
					//  Step 1 condition requirements
					//-------------------------------------
					//  2 <= count(SELF, neighbors) <= 6
					//  Number of 0 to 1 transitions == 1
					//	A0 * A2 * A4 == 0 && A2 * A4 * A6 == 0	(pass 0)
					//	A0 * A2 * A6 == 0 && A0 * A4 * A6 == 0	(pass 1)
					//-------------------------------------

					bool c1, c2, c3, c4;

					int NumNeighbors = A0 + A1 + A2 + A3 + A4 + A5 + A6 + A7;
					// c1 requires between 2 and 6 of the eight neighbours to be set.
					c1 = NumNeighbors > 1 && NumNeighbors < 7;

					// c2 counts 0-to-1 steps around the ring A0, A1, ..., A7 and back to A0, and
					// exactly one such step means the set neighbours form a single run. For
					// example, A0..A7 = 0,1,1,0,0,0,0,0 has one step, from A0 to A1.
					NumNeighbors = 0;
					if (A1 - A0 == 1) NumNeighbors++;
					if (A2 - A1 == 1) NumNeighbors++;
					if (A3 - A2 == 1) NumNeighbors++;
					if (A4 - A3 == 1) NumNeighbors++;
					if (A5 - A4 == 1) NumNeighbors++;
					if (A6 - A5 == 1) NumNeighbors++;
					if (A7 - A6 == 1) NumNeighbors++;
					if (A0 - A7 == 1) NumNeighbors++;
					c2 = NumNeighbors == 1;

					// c3 and c4 test a different pair of neighbour triples on alternate passes,
					// because alternate flips at the end of every pass.
					if(alternate)
					{
						c3 = (A0 * A2 * A6) == 0;
						c4 = (A0 * A4 * A6) == 0;
					}
					else
					{
						c3 = (A0 * A2 * A4) == 0;
						c4 = (A2 * A4 * A6) == 0;
					}

					// If all step 1 conditions are met, need to check
					// if at least one of our neighbors are not in-set

					bool deletable = c1 && c2 && c3 && c4;

					if(deletable)
					{
						byte Neighbor0, Neighbor1, Neighbor2, Neighbor3,
							Neighbor4, Neighbor5, Neighbor6, Neighbor7;

						// Reads contents_clone, which already holds this pass's deletions for
						// visited pixels. If every neighbour there is 0, the pixel is kept, so it
						// is not removed in the same pass as all of its neighbours.
						Neighbor0 = contents_clone.Get(x - 1, y + 0, 0);
						Neighbor1 = contents_clone.Get(x - 1, y + 1, 0);
						Neighbor2 = contents_clone.Get(x + 0, y + 1, 0);
						Neighbor3 = contents_clone.Get(x + 1, y + 1, 0);
						Neighbor4 = contents_clone.Get(x + 1, y + 0, 0);
						Neighbor5 = contents_clone.Get(x + 1, y - 1, 0);
						Neighbor6 = contents_clone.Get(x + 0, y - 1, 0);
						Neighbor7 = contents_clone.Get(x - 1, y - 1, 0);

						byte neighborhood = (byte)(
							Neighbor0 | Neighbor1 | Neighbor2 | Neighbor3 |
							Neighbor4 | Neighbor5 | Neighbor6 | Neighbor7);

						if (neighborhood == 0)
							deletable = false;
					}

					// Mark this pixel in our cloned skeleton as deleted
					if(deletable)
					{
						if(self != 0)
							somethingDeleted = true;

						contents_clone[x, y] = 0;
					}
					else
					{
						contents_clone[x, y] = self;
					}
				}

				// Update our clone to match the render
				Array.Copy(contents_clone.pixels, contents.pixels, contents.count);

				alternate = !alternate;
			}

			//-------------------------------------
			//  Pattern removal
			//-------------------------------------

			if(trim)
			{
				// After thinning, this clears any set pixel whose neighbour layout equals one of
				// twelve fixed patterns. Pattern puts Neighbor0 in bit 7 down to Neighbor7 in bit
				// 0. Unlike the thinning passes, this loop edits contents in place, so a removal
				// is visible to pixels visited later.
				for(int y = 0; y < h; y++)
				{
					for(int x = 0; x < w; x++)
					{
						byte resultingPixel = contents[x, y];
						if(resultingPixel == 0)
							continue;

						byte Neighbor0, Neighbor1, Neighbor2, Neighbor3,
							Neighbor4, Neighbor5, Neighbor6, Neighbor7;

						Neighbor0 = contents.Get(x - 1, y + 0, 0);
						Neighbor1 = contents.Get(x - 1, y + 1, 0);
						Neighbor2 = contents.Get(x + 0, y + 1, 0);
						Neighbor3 = contents.Get(x + 1, y + 1, 0);
						Neighbor4 = contents.Get(x + 1, y + 0, 0);
						Neighbor5 = contents.Get(x + 1, y - 1, 0);
						Neighbor6 = contents.Get(x + 0, y - 1, 0);
						Neighbor7 = contents.Get(x - 1, y - 1, 0);

						int Pattern = (Neighbor0 << 7) | (Neighbor1 << 6) | (Neighbor2 << 5) |
										(Neighbor3 << 4) | (Neighbor4 << 3) | (Neighbor5 << 2) |
										(Neighbor6 << 1) | (Neighbor7 << 0);

						bool remove = false;
						remove |= Pattern == 130;
						remove |= Pattern == 160;
						remove |= Pattern == 40;
						remove |= Pattern == 10;
						remove |= Pattern == 134;
						remove |= Pattern == 176;
						remove |= Pattern == 11;
						remove |= Pattern == 104;
						remove |= Pattern == 161;
						remove |= Pattern == 44;
						remove |= Pattern == 194;
						remove |= Pattern == 26;

						if(remove)
							contents[x, y] = 0;
					}
				}
			}

			return contents;
		}

		/// <summary>
		/// Calls filter for every pixel in the circle's clamped bounding box with a coverage a: 1
		/// within Radius - Feather / 2, 0 from Radius + Feather / 2 outwards, and a linear ramp in
		/// between. Example: Radius 10 and Feather 4 give a = 1 up to distance 8, 0.5 + (10 - 10) /
		/// 4 = 0.5 at 10, and 0 at 12. With Feather 0 both thresholds equal Radius squared, so the
		/// ramp branch never runs and no division by zero occurs.
		/// </summary>
		public void ApplyCircle(
			float CenterX, float CenterY, float Radius, float Feather,
			Func<int, int, T, float, T>		filter)
		{
			float fringe = Radius + Feather / 2;
			float reach = fringe;
			fringe *= fringe;

			float radius2 = Radius - Feather / 2;
			radius2 *= radius2;

			// We'll precompute the x-squared portions of the Pythagorean theorem
			// that we are using. This will save us some calculations.
			int xMin	= Mathf.Max(Mathf.FloorToInt(CenterX - reach), 0);
			// Bounds are inclusive and clamped to the last column and row.
			int xMax	= Mathf.Min(Mathf.CeilToInt(CenterX + reach), w - 1);
			int yMin	= Mathf.Max(Mathf.FloorToInt(CenterY - reach), 0);
			int yMax	= Mathf.Min(Mathf.CeilToInt(CenterY + reach), h - 1);

			float[] xsq = new float[xMax - xMin + 1];
			{
				for(int x = xMin; x <= xMax; x++)
				{
					float _xsq = (x - CenterX);
					_xsq *= _xsq;
					xsq[x - xMin] = _xsq;
				}
			}

			// Main circle loop
			for(int y = yMin; y <= yMax; y++)
			{
				int line		= y * w;
				float ysq		= y - CenterY;
				ysq				*= ysq;

				for(int x = xMin; x <= xMax; x++)
				{
					int i		= x + line;
					float d2	= ysq + xsq[x - xMin];
					float a		= 1.0f;

					if(d2 >= radius2)
					{
						if(d2 < fringe)
							a = 0.5f + (Radius - Mathf.Sqrt(d2))/Feather;
						else a = 0;
					}

					pixels[i] = filter(x, y, pixels[i], a);
				}
			}
		}

		//-------------------------------------------------------------------------------------
		//  Misc conversions
		//-------------------------------------------------------------------------------------

		static public explicit operator Pixmap<T>(Texture tex)
		{
			// Only Color and Color32 are supported, read through Texture2D.GetPixels and
			// GetPixels32; the as cast succeeds because T equals the constructed type. Any other T
			// throws ArgumentException, and a texture that is not a Texture2D fails at the cast.
			var tex2d	= (Texture2D)tex;
			int width	= tex.width;
			int height	= tex.height;

			Type type	= typeof(T);

			if(type == typeof(Color))
			{
				return new Pixmap<Color>(tex2d.GetPixels(), width, height)
					as Pixmap<T>;
			}
			else if(type == typeof(Color32))
			{
				return new Pixmap<Color32>(tex2d.GetPixels32(), width, height)
					as Pixmap<T>;
			}

			throw new ArgumentException("Texture->" + type.Name + " conversion was not defined");
		}

	}
}
