/*
 * Tracks a brush and the points of a stroke so that each move selects, from a SkipmapCache, the
 * skipmap for the step just taken. Move starts a stroke on its first call, ignores a repeat of the
 * same point, and otherwise selects by the difference from the previous point. EndStroke and
 * SetBrush close the stroke and select the (0,0) skipmap.
 */
using UnityEngine;

namespace Beldero.Utils {
	public class PixmapPainter {

		/// The brush pixmap used for painting.
		public Pixmap<Color32> Brush { get; private set; }

		/// Skip map for the direction of the last stroke step
		public uint[] Skipmap { get; private set; }

        /// <summary>
        /// Built without a pixmap, so lookups give null until SetBrush supplies a brush.
        /// </summary>
        private SkipmapCache skipmap_cache = new SkipmapCache();

		private bool is_stroke = false;
		public bool IsStroke { get { return this.is_stroke; } }

		private int prev_x = 0;
		private int prev_y = 0;

		public PixmapPainter() {}

        private void SetSkipmap( int dx, int dy )
        {
            if ( skipmap_cache == null ) {
                this.Skipmap = null;
            } else {
                this.Skipmap = skipmap_cache[dx, dy];
            }
        }

		// MARK: - Brush Shape Utilities

		public static Pixmap<Color32> CircleBrush( float size, float feather=1.0f )
		{
            return CircleBrush( size, feather, Color.white );
		}

		public static Pixmap<Color32> CircleBrush( float size, float feather, Color32 color )
		{
            int texSize = Mathf.CeilToInt( size );
			Pixmap<Color32> brush = new Pixmap<Color32>( texSize, texSize );
            // For size 8.4 the brush is 9×9, centred at (4,4), with radius (9-1)/2 = 4 when
            // feather is 1.
            brush.ApplyCircle( (texSize-1)*0.5f, (texSize-1)*0.5f, (texSize-feather)*0.5f, feather,
                delegate( int x, int y, Color32 c, float d_f ) {
                    color.a = (byte)(d_f*255);
                    return color;
                });
			return brush;
		}

		// MARK: -

		public void SetBrush( Pixmap<Color32> brush ) {
            SkipmapCache cache = null;

            if ( brush != null ) {
                // Radius 1 covers steps of one pixel in eight directions plus staying still;
                // longer steps fall back to the (0,0) table.
                cache = new SkipmapCache( brush, 1, 1 );
            }

            SetBrush( brush, cache );
		}

		public void SetBrush( Pixmap<Color32> brush, SkipmapCache skipmap_cache ) {
			this.Brush = brush;
			this.skipmap_cache = skipmap_cache;

            EndStroke();
		}

		public void Move( int x, int y, bool end_stroke=false ) {

			if ( end_stroke ) EndStroke();

			if ( this.is_stroke ) {
				if ( x == this.prev_x && y == this.prev_y ) {
					return;
				}
				SetSkipmap( (x - prev_x), (y - prev_y) );
			} else {
				this.is_stroke = true;
			}

			this.prev_x = x;
			this.prev_y = y;
		}

		public void EndStroke() {
			this.is_stroke = false;

            SetSkipmap( 0, 0 );
		}
	}
}
