/*
 * Precomputes, for a brush pixmap and every movement offset (dx, dy) within a rectangular radius,
 * a per-pixel table of steps to the next pixel that is not skipped. ID folds an offset into a
 * table index, the indexer returns that table, and Update rebuilds every table, reusing arrays
 * when the pixel count and radius are unchanged. A pixel is skipped when it is transparent. For a
 * nonzero offset, it is also skipped when the pixel dx, dy away is fully opaque with the same RGB.
 */
using UnityEngine;

namespace Beldero.Utils {
    public class SkipmapCache {
        private int datasize;
        /// <summary>
        /// skipmaps[ID(dx, dy)][k] is 0 when pixel k is not skipped for that offset, uint.MaxValue
        /// when it and every later pixel are skipped, and otherwise the step packed as x | y
        /// &lt;&lt; 16.
        /// </summary>
        public uint[][] skipmaps;
        private int radiusX;
        private int radiusY;

        private int windowW;
        private int windowH;
        private int windowArea;

        ///<summary>
        /// Builds one skipmap per brush movement offset within the given radius.
        /// Each entry tells how far to jump to the next pixel that the moved brush does not already cover.
        ///</summary>
        public SkipmapCache( Pixmap<Color32> pixmap=null, int rX=-1, int rY=-1 ) {
            Update( pixmap, rX, rY );
        }

        public int ID( int dx, int dy ) {
            // Offsets beyond the radius fall back to (0,0). With radius 1 the window is 3 wide, so
            // (0,0) → 4, (1,-1) → 2 and (5,0) → 4.
            if ( Mathf.Abs(dx) > radiusX || Mathf.Abs(dy) > radiusY ) {
                dx = 0;
                dy = 0;
            }
            return dx + radiusX + ( dy + radiusY ) * windowW;
        }

        public uint[] this[int dx, int dy]
        {
            get {
                // Stays null until Update has seen a pixmap, as for a cache built without one.
                if ( skipmaps == null ) return null;

                return skipmaps[ID( dx, dy )];
            }
        }

        public void Update( Pixmap<Color32> pixmap, int rX=-1, int rY=-1 )
        {
            if ( pixmap == null ) return;

            Color32[] pixels = pixmap.pixels;
            int pixelCount = pixmap.count;
            int pixmapW = pixmap.w;
            int pixmapH = pixmap.h;

            // Arrays are reused when tables exist, the pixel count is the same and no new radius
            // is given. A negative radius keeps the current one, which is 0 for a new cache,
            // giving a 1×1 window with only (0,0).
            bool matchesSize = ( skipmaps != null );
            matchesSize &= ( pixelCount == this.datasize );
            matchesSize &= ( rX < 0 || rX == radiusX );
            matchesSize &= ( rY < 0 || rY == radiusY );

            // Re/allocations:
            if ( !matchesSize )
            {
                // Replace radisu, if passed
                if ( rX >= 0 ) this.radiusX = rX;
                if ( rY >= 0 ) this.radiusY = rY;

                this.windowW = 1 + radiusX*2;
                this.windowH = 1 + radiusY*2;
                this.windowArea = windowW * windowH;

                this.datasize = pixelCount;

                // One skipmap per offset
                if ( skipmaps == null || skipmaps.Length < windowArea ) {
                    skipmaps = new uint[windowArea][];
                }

                // One entry per pixel
                for ( int i = 0; i < windowArea; ++i ) {
                    var si = skipmaps[i];
                    if ( si == null || si.Length < datasize ) {
                        skipmaps[i] = new uint[datasize];
                    }
                }
            }

            // Streaming filter:
            Color32 CLEAR_PX = Color.clear;
            int[] positions = new int[windowArea];
            int arraySize = positions.Length;

            for (int i = 0; i < arraySize; ++i) {
                positions[i] = -1;
            }

            // Scanning from the last pixel back, positions[ddx] holds the nearest later pixel not
            // skipped for that offset, or -1 if none has been seen yet.
            for ( int k = pixelCount-1; k >= 0; --k )
            {
                Color32 px = pixels[k];

                // row, col
                int x0 = k % pixmapW;
                int y0 = (k - x0) / pixmapW;

                for ( int dy = -radiusY; dy <= radiusY; ++dy )
                {
                    var y1 = y0 + dy;
                    var y1Ofs = y1*pixmapW;
                    var ddyOfs = radiusX + (dy + radiusY) * windowW;

                    bool y1Valid = ( y1 >= 0 && y1 < pixmapH );

                    for ( int dx = -radiusX; dx <= radiusX; ++dx )
                    {
                        var x1 = x0 + dx;
                        bool x1Valid = ( x1 >= 0 && x1 < pixmapW );

                        int ddx = dx + ddyOfs;

                        // Neighbours outside the brush count as clear, so they never make a pixel
                        // skip.
                        Color32 other = ( x1Valid && y1Valid ) ? pixels[x1+y1Ofs] : CLEAR_PX;
                        bool thisSkips = px.a == 0;
                        if ( dx != 0 || dy != 0 ) {
                            thisSkips |= ( other.a == 255 && other.r == px.r && other.g == px.g && other.b == px.b );
                        }

                        if ( thisSkips )
                        {
                            // Store the offset to the next non-skipped pixel, or MaxValue if there is none
                            int p = positions[ddx];
                            if ( p == -1 ) {
                                skipmaps[ddx][k] = uint.MaxValue;
                            } else {
                                int nextX = (p & 0xffff);
                                int nextY = (p >> 16);

                                // Each coordinate step is truncated to 16 bits, so a negative x
                                // step wraps: from (3,0) to (1,1) stores 0xFFFE for x and 1 for y,
                                // a payload of 0x0001FFFE. The packing also needs coordinates
                                // below 65536.
                                ushort skipX = (ushort)(nextX - x0);
                                ushort skipY = (ushort)(nextY - y0);
                                uint skipPayload = ( skipX | ( (uint) skipY )<<16 );

                                skipmaps[ddx][k] = skipPayload;
                            }
                        } else {
                            // Track the last non-skipped pixel for this offset.
                            // Pack x and y into a single int.
                            int payload = x0 | y0 << 16;

                            positions[ddx] = payload;
                            skipmaps[ddx][k] = 0x00000000;
                        }
                    }
                }
            }
        }
    }
}
