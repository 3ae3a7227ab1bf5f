/*
 * Moves pixel data between Pixmap buffers, Unity textures and raw byte arrays, dithers colours
 * down to a target palette, and computes distance fields. Colour pixmaps are cropped by an alpha
 * threshold, uploaded into new or existing Texture2D objects, quantised by Floyd–Steinberg error
 * diffusion through a caller-supplied converter, and packed into or unpacked from several
 * TextureFormat byte layouts. Every distance method works in place on the pixmap's own array. The
 * Vector2i version stores the offset to the nearest seed. The int and float versions turn
 * per-pixel starting costs into squared distances, with a column pass followed by a row pass.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Beldero.Utils {

    public static class GraphicsExtensions {

        // Texture extensions

        public static Vector2 size( this Texture tex )
        {
            // Packs the texture's integer width and height into a Vector2.
            return new Vector2( tex.width, tex.height );
        }

        // Pixmap extensions

        // MARK: - Pixmap<Color>

        public static Pixmap<Color> Crop( this Pixmap<Color> pixmap, float level=0 ) {
            // Passes Crop a predicate that accepts pixels whose alpha is strictly above level;
            // with the default 0, any pixel with some alpha passes and fully transparent ones do
            // not.
            return pixmap.Crop( delegate( Color c ) { return c.a > level; } );
        }

        public static Texture2D ToTexture( this Pixmap<Color> pixmap, Texture tex )
        {
            // Uploads without rebuilding mipmaps.
            return ToTexture( pixmap, tex, false );
        }

        public static Texture2D ToTexture( this Pixmap<Color> pixmap, Texture tex, bool mipmap ) {
            // The cast throws InvalidCastException when tex is not a Texture2D, and SetPixels
            // expects the array length to match the texture's pixel count; the same texture object
            // is returned, not a copy.
            Texture2D t2d = (Texture2D) tex;
            t2d.SetPixels( pixmap.pixels );
            // Apply pushes the CPU-side pixels to the GPU; mipmap decides whether the lower mip
            // levels are regenerated from the new base level.
            t2d.Apply( mipmap );
            return t2d;
        }

        public static Texture2D ToTexture( this Pixmap<Color> pixmap, bool mipmap=false )
        {
            // A fresh ARGB32 texture built from the pixmap's w and h, with point filtering and
            // clamped edges, so each pixmap pixel shows as-is without blending or wrap-around at
            // the borders.
            Texture2D t2d = new Texture2D( pixmap.w, pixmap.h, TextureFormat.ARGB32, mipmap );
            t2d.filterMode = FilterMode.Point;
            t2d.wrapMode = TextureWrapMode.Clamp;
            return pixmap.ToTexture( t2d, mipmap );
        }

        public static void FloydSteinberg( this Pixmap<Color> pixmap, TextureFormat format ) {
            // Only the 16-bit formats get dithering: both 4444 layouts share one converter and
            // RGB565 uses another, while any other format returns with the pixmap untouched.
            if ( format == TextureFormat.RGBA4444 || format == TextureFormat.ARGB4444 ) {
                pixmap.FloydSteinberg( ColorPalette.RGBA4444 );
            }
            else if ( format == TextureFormat.RGB565 ) {
                pixmap.FloydSteinberg( ColorPalette.RGB565 );
            }
        }

        /// <summary>
        /// Scans pixels in the order x + y*w, replaces each one with the converter's result, and
        /// spreads the difference onto neighbours not yet visited. Because the error is measured
        /// against a pixel that already carries error from earlier pixels, error carries forward
        /// across the image. Neighbours past an edge are skipped, so their share of the error is
        /// dropped rather than redistributed.
        /// </summary>
        public static void FloydSteinberg( this Pixmap<Color> pixmap, System.Func<Color, Color> palette_converter ) {
            var w = pixmap.w;
            var h = pixmap.h;
            var pixels = pixmap.pixels;

            // Pixels on the last column have no right neighbour, and pixels on the last row have
            // no lower ones.
            var w_1 = w-1;
            var h_1 = h-1;

            // Index steps to the four neighbours that receive error: right is +1, down-left is
            // w-1, down is w and down-right is w+1.
            var px_r = 1;
            var px_l = w-1;
            var px_d = w;
            var px_dr = w+1;

            // The four weights sum to 16/16, so all of the error is passed on only when every
            // neighbour exists.
            var f_r  = 7f/16f;
            var f_l  = 3f/16f;
            var f_d  = 5f/16f;
            var f_dr = 1f/16f;

            for ( int y = 0; y < h; ++y )
            {
                bool h_lower = (y < h_1);
                for ( int x = 0; x < w; ++x )
                {
                    bool w_lower = (x < w_1);
                    var i = x + y*w;
                    var c = pixels[i];
                    // c already includes error added by earlier pixels, and the converter picks
                    // the palette entry for that adjusted value.
                    var b_c = palette_converter( c );
                    pixels[i] = b_c;

                    // Error is original minus converted per channel, alpha included; for example,
                    // r 0.50 converted to 0.4667 gives dr ≈ 0.0333, and the right neighbour
                    // receives 7/16 of that, ≈ 0.0146.
                    var dr = c.r - b_c.r;
                    var dg = c.g - b_c.g;
                    var db = c.b - b_c.b;
                    var da = c.a - b_c.a;

                    if ( w_lower ) {
                        FloydSteinberg_AddError( pixels, i+px_r, f_r, dr,dg,db,da );
                    }

                    if ( h_lower ) {
                        // The down-left neighbour exists only from the second column on.
                        if ( x > 0 ) FloydSteinberg_AddError( pixels, i+px_l, f_l, dr,dg,db,da );
                        FloydSteinberg_AddError( pixels, i+px_d, f_d, dr,dg,db,da );
                        if ( w_lower ) FloydSteinberg_AddError( pixels, i+px_dr, f_dr, dr,dg,db,da );
                    }
                }
            }
        }

        /// <summary>
        /// Adds f times the error to each channel of one pixel; float channels are not clamped, so
        /// they can leave 0..1 before that pixel reaches the converter.
        /// </summary>
        private static void FloydSteinberg_AddError( Color[] pixels, int i, float f, float dr, float dg, float db, float da )
        {
                var c = pixels[i];
                c.r += dr*f;
                c.g += dg*f;
                c.b += db*f;
                c.a += da*f;
                pixels[i] = c;
        }

        // MARK: - Pixmap<Color32>

        public static Pixmap<Color32> Crop( this Pixmap<Color32> pixmap, byte level=0 ) {
            // Same alpha-threshold crop for byte colours, with level compared against alpha in
            // 0..255.
            return pixmap.Crop( delegate( Color32 c ) { return c.a > level; } );
        }

        public static Texture2D ToTexture( this Pixmap<Color32> pixmap, Texture tex )
        {
            return ToTexture( pixmap, tex, false );
        }

        public static Texture2D ToTexture( this Pixmap<Color32> pixmap, Texture tex, bool mipmap ) {
            // Same upload path as the Color overload, but through SetPixels32, which takes the
            // byte colours directly.
            var t2d = (Texture2D) tex;
            t2d.SetPixels32( pixmap.pixels );
            t2d.Apply( mipmap );
            return t2d;
        }

        public static Texture2D ToTexture( this Pixmap<Color32> pixmap, bool mipmap=false )
        {
            // Same texture setup as the Color overload: ARGB32, point filtering and clamped edges.
            Texture2D t2d = new Texture2D( pixmap.w, pixmap.h, TextureFormat.ARGB32, mipmap );
            t2d.filterMode = FilterMode.Point;
            t2d.wrapMode = TextureWrapMode.Clamp;
            return pixmap.ToTexture( t2d, mipmap );
        }

        public static void FloydSteinberg( this Pixmap<Color32> pixmap, TextureFormat format ) {
            // Formats other than the two 4444 layouts and RGB565 leave the pixmap unchanged.
            if ( format == TextureFormat.RGBA4444 || format == TextureFormat.ARGB4444 ) {
                pixmap.FloydSteinberg( Color32Palette.RGBA4444 );
            }
            else if ( format == TextureFormat.RGB565 ) {
                pixmap.FloydSteinberg( Color32Palette.RGB565 );
            }
        }

        /// <summary>
        /// Same scan order and weights as the Color version, but the channels are bytes: the error
        /// is an int, and each receiving pixel is rounded and clamped back into 0..255.
        /// </summary>
        public static void FloydSteinberg( this Pixmap<Color32> pixmap, System.Func<Color32, Color32> palette_converter ) {
            var w = pixmap.w;
            var h = pixmap.h;
            var pixels = pixmap.pixels;

            var w_1 = w-1;
            var h_1 = h-1;

            var px_r = 1;
            var px_l = w-1;
            var px_d = w;
            var px_dr = w+1;

            var f_r  = 7f/16f;
            var f_l  = 3f/16f;
            var f_d  = 5f/16f;
            var f_dr = 1f/16f;

            for ( int y = 0; y < h; ++y )
            {
                bool h_lower = (y < h_1);
                for ( int x = 0; x < w; ++x )
                {
                    bool w_lower = (x < w_1);
                    var i = x + y*w;
                    var c = pixels[i];
                    var b_c = palette_converter( c );
                    pixels[i] = b_c;

                    // Byte operands promote to int before subtracting, so each error lies in
                    // -255..255 and can be negative.
                    var dr = c.r - b_c.r;
                    var dg = c.g - b_c.g;
                    var db = c.b - b_c.b;
                    var da = c.a - b_c.a;

                    if ( w_lower ) {
                        FloydSteinberg_AddError( pixels, i+px_r, f_r, dr,dg,db,da );
                    }

                    if ( h_lower ) {
                        if ( x > 0 ) FloydSteinberg_AddError( pixels, i+px_l, f_l, dr,dg,db,da );
                        FloydSteinberg_AddError( pixels, i+px_d, f_d, dr,dg,db,da );
                        if ( w_lower ) FloydSteinberg_AddError( pixels, i+px_dr, f_dr, dr,dg,db,da );
                    }
                }
            }
        }

        private static void FloydSteinberg_AddError( Color32[] pixels, int i, float f, int dr, int dg, int db, int da )
        {
                var c = pixels[i];
                // Adding 0.5 before the cast rounds to nearest, and clamping first keeps the cast
                // from wrapping. For example, c.r 100 with dr 10 and f 7/16 gives 100 + 4.375 +
                // 0.5 = 104.875, stored as 104; c.r 2 with dr -10 gives -1.875, which is clamped
                // to 0.
                c.r = (byte) Mathf.Clamp( c.r + dr*f + 0.5f, 0, 255 );
                c.g = (byte) Mathf.Clamp( c.g + dg*f + 0.5f, 0, 255 );
                c.b = (byte) Mathf.Clamp( c.b + db*f + 0.5f, 0, 255 );
                c.a = (byte) Mathf.Clamp( c.a + da*f + 0.5f, 0, 255 );
                pixels[i] = c;
        }

        public static byte[] ToBytes( this Pixmap<Color32> pixmap, TextureFormat format ) {
            // Allocates a new buffer and writes from its first byte.
            return pixmap.ToBytes( null, 0, format );
        }

        public static byte[] ToBytes( this Pixmap<Color32> pixmap, byte[] data, TextureFormat format ) {
            return pixmap.ToBytes( data, 0, format );
        }

        /// <summary>
        /// Writes the pixels in index order into data from offset onward. When data is null, a
        /// buffer of exactly count times the format's bytes per pixel is allocated; the array
        /// written to is returned in every case. A supplied buffer needs room for offset plus that
        /// many bytes. Unsupported formats throw ArgumentException before anything is written.
        /// </summary>
        public static byte[] ToBytes( this Pixmap<Color32> pixmap, byte[] data=null, int offset=0, TextureFormat format=TextureFormat.RGBA32 )
        {
            Color32[] pixels = pixmap.pixels;
            int pixelCount = pixmap.count;
            int i = offset;

            switch ( format ) {

                default:
                {
                    throw new System.ArgumentException( "Pixmap<Color32>.ToBytes(): " + format + " not supported" );
                }

                case TextureFormat.RGBA32:
                {
                    if ( data == null ) {
                        data = new byte[pixelCount*4];
                    }
                    // Color32 lays out its four bytes as r, g, b, a, so the pinned pixel array can
                    // be block-copied as RGBA32 bytes; pinning keeps the garbage collector from
                    // moving the array while its address is in use.
                    var pinnedPixels = System.Runtime.InteropServices.GCHandle.Alloc( pixels, System.Runtime.InteropServices.GCHandleType.Pinned );
                    System.Runtime.InteropServices.Marshal.Copy( pinnedPixels.AddrOfPinnedObject(), data, i, pixelCount*4  );
                    pinnedPixels.Free();
                    return data;
                }

                case TextureFormat.ARGB32:
                {
                    if ( data == null ) {
                        data = new byte[pixelCount*4];
                    }
                    for ( int j = 0; j < pixelCount; ++j ) {
                        var px = pixels[j];
                        // Each pixel becomes four bytes in the order a, r, g, b.
                        data[i++] = px.a;
                        data[i++] = px.r;
                        data[i++] = px.g;
                        data[i++] = px.b;
                    }
                    return data;
                }

                case TextureFormat.BGRA32:
                {
                    if ( data == null ) {
                        data = new byte[pixelCount*4];
                    }
                    for ( int j = 0; j < pixelCount; ++j ) {
                        var px = pixels[j];
                        // Byte order is b, g, r, a.
                        data[i++] = px.b;
                        data[i++] = px.g;
                        data[i++] = px.r;
                        data[i++] = px.a;
                    }
                    return data;
                }

                case TextureFormat.RGB24:
                {
                    if ( data == null ) {
                        data = new byte[pixelCount*3];
                    }
                    for ( int j = 0; j < pixelCount; ++j ) {
                        var px = pixels[j];
                        // Alpha is dropped, leaving three bytes per pixel.
                        data[i++] = px.r;
                        data[i++] = px.g;
                        data[i++] = px.b;
                    }
                    return data;
                }

                case TextureFormat.Alpha8:
                {
                    if ( data == null ) {
                        data = new byte[pixelCount];
                    }
                    for ( int j = 0; j < pixelCount; ++j ) {
                        var px = pixels[j];
                        // Only alpha is kept, one byte per pixel.
                        data[i++] = px.a;
                    }
                    return data;
                }

                case TextureFormat.RGBA4444:
                {
                    if ( data == null ) {
                        data = new byte[pixelCount*2];
                    }
                    for ( int j = 0; j < pixelCount; ++j ) {
                        var px = pixels[j];
                        // Each channel scales to 0..15 by truncating integer division (255 → 15,
                        // 128 → 7, 16 → 0), and two nibbles share a byte. The first byte holds b
                        // high and a low, the second r high and g low: the 16-bit value r<<12 |
                        // g<<8 | b<<4 | a, written low byte first.
                        data[i++] = (byte) ( px.b*15/255 << 4 | px.a*15/255 );
                        data[i++] = (byte) ( px.r*15/255 << 4 | px.g*15/255 );
                    }
                    return data;
                }

                case TextureFormat.ARGB4444:
                {
                    if ( data == null ) {
                        data = new byte[pixelCount*2];
                    }
                    for ( int j = 0; j < pixelCount; ++j ) {
                        var px = pixels[j];
                        // Same nibble scaling; here the 16-bit value is a<<12 | r<<8 | g<<4 | b,
                        // written low byte first, so the first byte carries g and b and the second
                        // carries a and r.
                        data[i++] = (byte) ( px.g*15/255 << 4 | px.b*15/255 );
                        data[i++] = (byte) ( px.a*15/255 << 4 | px.r*15/255 );
                    }
                    return data;
                }

                case TextureFormat.RGB565:
                {
                    if ( data == null ) {
                        data = new byte[pixelCount*2];
                    }
                    for ( int j = 0; j < pixelCount; ++j ) {
                        var px = pixels[j];
                        // Red and blue scale to 0..31 and green to 0..63 by truncating division,
                        // packed as r<<11 | g<<5 | b and written low byte first. For example, pure
                        // red (255, 0, 0) gives 0xF800, stored as 0x00 then 0xF8.
                        var bits = px.r*31/255 << 11 | px.g*63/255 << 5 | px.b*31/255;
                        data[i++] = (byte) ( bits & 0xff );
                        data[i++] = (byte) ( bits >> 8 );
                    }
                    return data;
                }
            }
        }

        public static void FromBytes( this Pixmap<Color32> pixmap, byte[] data, TextureFormat format )
        {
            pixmap.FromBytes( data, 0, format );
        }

        /// <summary>
        /// Fills the pixmap's own array from data starting at offset, reading the same layouts
        /// ToBytes writes. data must hold offset plus count times the bytes per pixel, and
        /// unsupported formats throw ArgumentException.
        /// </summary>
        public static void FromBytes( this Pixmap<Color32> pixmap, byte[] data, int offset=0, TextureFormat format=TextureFormat.RGBA32 )
        {
            Color32[] pixels = pixmap.pixels;
            int pixelCount = pixmap.count;
            int i = offset;
            // One scratch colour is reused for every pixel, and only the channels the format
            // carries are overwritten. So RGB24 and RGB565 results keep alpha 255, and Alpha8
            // results keep r, g and b at 0.
            var c = new Color32( 0,0,0,255 );

            switch ( format ) {

                default:
                {
                    throw new System.ArgumentException( "Pixmap<Color32>.FromBytes(): " + format + " not supported" );
                }

                case TextureFormat.RGBA32:
                {
                    var pinnedPixels = System.Runtime.InteropServices.GCHandle.Alloc( pixmap.pixels, System.Runtime.InteropServices.GCHandleType.Pinned );
                    // The finally block frees the pin even if Marshal.Copy throws, for example
                    // when data is too short.
                    try {
                        System.Runtime.InteropServices.Marshal.Copy( data, i, pinnedPixels.AddrOfPinnedObject(), pixelCount*4  );
                    }
                    finally {
                        pinnedPixels.Free();
                    }
                    break;
                }

                case TextureFormat.ARGB32:
                {
                    for ( int j = 0; j < pixelCount; ++j ) {
                        c.a = data[i++];
                        c.r = data[i++];
                        c.g = data[i++];
                        c.b = data[i++];
                        pixels[j] = c;
                    }
                    break;
                }

                case TextureFormat.BGRA32:
                {
                    for ( int j = 0; j < pixelCount; ++j ) {
                        c.b = data[i++];
                        c.g = data[i++];
                        c.r = data[i++];
                        c.a = data[i++];
                        pixels[j] = c;
                    }
                    break;
                }

                case TextureFormat.RGB24:
                {
                    for ( int j = 0; j < pixelCount; ++j ) {
                        c.r = data[i++];
                        c.g = data[i++];
                        c.b = data[i++];
                        pixels[j] = c;
                    }
                    break;
                }

                case TextureFormat.Alpha8:
                {
                    for ( int j = 0; j < pixelCount; ++j ) {
                        c.a = data[i++];
                        pixels[j] = c;
                    }
                    break;
                }

                // RGBA4444 unpack
                case TextureFormat.RGBA4444:
                {
                    for ( int j = 0; j < pixelCount; ++j ) {
                        var a = data[i++];
                        var b = data[i++];
                        // Each nibble widens back by n*255/15, so 15 → 255 and 7 → 119; a channel
                        // that went through ToBytes comes back only approximately, for example 128
                        // → 7 → 119.
                        c.b = (byte)(((a >> 4   ))*255/15);
                        c.a = (byte)(((a & 0x0f))*255/15);
                        c.r = (byte)(((b >> 4   ))*255/15);
                        c.g = (byte)(((b & 0x0f))*255/15);
                        pixels[j] = c;
                    }
                    break;
                }

                // ARGB4444 unpack
                case TextureFormat.ARGB4444:
                {
                    for ( int j = 0; j < pixelCount; ++j ) {
                        var a = data[i++];
                        var b = data[i++];
                        // Nibble order mirrors the ARGB4444 packing in ToBytes: g and b in the
                        // first byte, a and r in the second.
                        c.g = (byte)(((a >> 4   ))*255/15);
                        c.b = (byte)(((a & 0x0f))*255/15);
                        c.a = (byte)(((b >> 4   ))*255/15);
                        c.r = (byte)(((b & 0x0f))*255/15);
                        pixels[j] = c;
                    }
                    break;
                }

                // RGB565 unpack
                case TextureFormat.RGB565:
                {
                    for ( int j = 0; j < pixelCount; ++j )
                    {
                        // The low byte comes first: C# evaluates operands left to right, so the
                        // first data[i++] is read before the second, which is shifted into the
                        // high byte.
                        var bits = (ushort)( data[i++] | data[i++] << 8 );
                        // Fields widen by n*255/31 for red and blue and n*255/63 for green, so
                        // 0xF800 unpacks to (255, 0, 0).
                        c.r = (byte)((( bits & 0xf800 ) >> 11)*255/31);
                        c.g = (byte)((( bits & 0x07e0 ) >> 5 )*255/63);
                        c.b = (byte)((( bits & 0x001f )      )*255/31);
                        pixels[j] = c;
                    }
                    break;
                }
            }
        }



        // MARK: - Pixmap<Vector2i>

        ///<summary>
        /// Turns a pixmap whose seed pixels are (0,0) into a vector distance field.
        ///</summary>
        public static void DistanceTransform( this Pixmap<Vector2i> df_pixmap )
        {
            // With no source, the seeds are whichever pixels already hold (0,0); int only fills
            // the type parameter and is never used.
            DistanceTransform<int>( df_pixmap, null, null );
        }

        ///<summary>
        /// Fills the pixmap with the offset from each pixel to its nearest seed pixel.
        ///</summary>
        ///<remarks>
        /// Without a source pixmap, pixels of the distance field equal to (0,0) serve as seeds.
        ///</remarks>
        ///<param name="pixmap">Optional source pixmap whose pixels matching the predicate become seeds.</param>
        ///<param name="predicate">Decides whether a source pixel is a seed.</param>
        ///<param name="ofsX">X-Offset of the source pixmap within the distance field. Default: 0</param>
        ///<param name="ofsY">Y-Offset of the source pixmap within the distance field. Default: 0</param>
        public static void DistanceTransform<T>( this Pixmap<Vector2i> df_pixmap, Pixmap<T> pixmap, System.Predicate<T> predicate, int ofsX=0, int ofsY=0 )
        {
            // Each pixel ends up holding the vector from itself to the nearest seed reached by
            // propagation, judged by squared length. Every row gets a left-to-right sweep using
            // the left and upper neighbours, then a right-to-left sweep using the right neighbour;
            // the backward pass mirrors this from the bottom row up. In one row with a seed at
            // x=2, the first sweep gives x=3 (-1,0) and x=4 (-2,0), and the reverse sweep gives
            // x=1 (1,0) and x=0 (2,0).
            int w = df_pixmap.w;
            int h = df_pixmap.h;
            Vector2i[] dfPixels = df_pixmap.pixels;
            int w_x = w*3;
            int h_x = h*3;

            // Seed pixels start at { 0, 0 }, all others at a value farther than any real distance
            var FILL_SEED = new Vector2i( 0, 0 );
            // For example, with w = h = 4 the empty value is (12,12), squared length 288, while
            // the farthest in-field offset (3,3) has only 18, so any offset reached from a real
            // seed replaces it.
            var FILL_EMPTY = new Vector2i( w_x, h_x );

            // filling depends on the presence of a valid pixmap/predicate pair
            // Detect if this is a no-offset, complete pixmap transform
            bool fullPredicate = ( pixmap != null );
            // When sizes match and both offsets are zero, the source index equals the field index
            // and no bounds test is needed.
            bool isFullPredicatePixmap = fullPredicate;
            T[] pixSrc = null;
            int pixmapW = 0;
            int pixmapH = 0;
            if ( fullPredicate )
            {
                pixmapW = pixmap.w;
                pixmapH = pixmap.h;
                pixSrc = pixmap.pixels;
                isFullPredicatePixmap &= ( pixmapW == w && pixmapH == h );
                isFullPredicatePixmap &= ( ofsX == 0 && ofsY == 0 );
            }

            // upper & right bounds on array indices
            int r_bound = w-1;
            int u_bound = h-1;

            // Forward pass: rows top to bottom

            for ( int v = 0; v < h; ++v )
            {
                bool vGtr0 = ( v > 0 );
                int i = ( v*w );

                for ( int u = 0; u < w; ++u )
                {
                    bool uGtr0 = ( u > 0 );
                    bool uInr1 = ( u < r_bound );

                    // p is the pixel index
                    int p = ( u + i );

                    // s starts as the seed or empty value
                    Vector2i s;
                    // Seeding is folded into the forward pass: the start value for p is set just
                    // before its neighbours are compared. Later pixels keep their old contents
                    // until reached, while the upper row read below is already final from its own
                    // sweeps.
                    if ( fullPredicate )
                    {
                        if ( isFullPredicatePixmap ) s = ( predicate( pixSrc[p] ) ? FILL_SEED : FILL_EMPTY );
                        else
                        {
                            // Field pixel (u, v) maps to source pixel (u - ofsX, v - ofsY); field
                            // pixels outside the source area never become seeds.
                            int px = (u - ofsX);
                            int py = (v - ofsY);
                            if ( px >= 0 && px < pixmapW && py >= 0 && py < pixmapH ) {
                                s = ( predicate( pixSrc[px+py*pixmapW] ) ? FILL_SEED : FILL_EMPTY );
                            } else s = FILL_EMPTY;
                        }
                    }
                    else
                    {
                        // Without a source, an existing (0,0) stays a seed and any other value is
                        // reset to empty, so stale offsets from an earlier run cannot win
                        // comparisons.
                        s = dfPixels[p];
                        if ( s.x != 0 || s.y != 0 ) s = FILL_EMPTY;
                    }

                    Vector2i n;

                    // From the left
                    if ( uGtr0 ) {
                        // The neighbour's vector is rebased onto this pixel: a seed one step to
                        // the left, stored there as (0,0), becomes (-1,0) here, so stored vectors
                        // point from the pixel toward its seed.
                        n = dfPixels[p-1];
                        n.x -= 1;
                        // Only strictly shorter candidates replace the current value, so ties keep
                        // what is already there.
                        if ( n.sqrMagnitude < s.sqrMagnitude ) s = n;
                    }

                    // From above
                    if ( vGtr0 ) {
                        n = dfPixels[p-w];
                        n.y -= 1;
                        if ( n.sqrMagnitude < s.sqrMagnitude ) s = n;
                    }
                    if ( uGtr0 && vGtr0 ) {
                        n = dfPixels[p-1-w];
                        n.x -= 1;
                        n.y -= 1;
                        if ( n.sqrMagnitude < s.sqrMagnitude ) s = n;
                    }
                    if ( uInr1 && vGtr0 ) { // from the upper right
                        n = dfPixels[p+1-w];
                        n.x += 1;
                        n.y -= 1;
                        if ( n.sqrMagnitude < s.sqrMagnitude ) s = n;
                    }

                    dfPixels[p] = s;
                }

                // Then sweep the row right to left
                for ( int u = ( r_bound ); u >= 0; --u )
                {
                    // Seeds to the right in the same row can reach earlier pixels only through
                    // this reverse sweep, because the forward sweep looks left and up.
                    bool right = (u < r_bound);
                    int i1 = u + i;
                    Vector2i s = dfPixels[i1];

                    // Distance mark one pixel to the right
                    if ( right ) {
                        Vector2i n = dfPixels[i1+1];
                        n.x += 1;
                        if ( n.sqrMagnitude < s.sqrMagnitude ) s = n;
                    }
                    dfPixels[i1] = s;
                }
            }

            // Backward pass: rows bottom to top
            for ( int v = ( u_bound ); v >= 0; --v )
            {
                // Rows are now visited bottom to top so that seeds below reach upper rows, using
                // the right and lower neighbours first and then a left-to-right sweep.
                bool down = ( v < u_bound );
                int i = ( v*w );

                for ( int u = ( r_bound ); u >= 0; --u )
                {
                    bool r = ( u < r_bound );
                    bool l = ( u > 0 );
                    int p = u + i;
                    var s = dfPixels[p];

                    // From the right
                    if ( r ) {
                        var n = dfPixels[p+1];
                        n.x += 1;
                        if ( n.sqrMagnitude < s.sqrMagnitude ) s = n;
                    }

                    // From below
                    if ( down ) {
                        var n = dfPixels[p+w];
                        n.y += 1;
                        if ( n.sqrMagnitude < s.sqrMagnitude ) s = n;
                    }
                    if ( r && down ) {
                        var n = dfPixels[p+1+w];
                        n.x += 1;
                        n.y += 1;
                        if ( n.sqrMagnitude < s.sqrMagnitude ) s = n;
                    }
                    if ( l && down ) {
                        var n = dfPixels[p+w-1];
                        n.x -= 1;
                        n.y += 1;
                        if ( n.sqrMagnitude < s.sqrMagnitude ) s = n;
                    }

                    dfPixels[p] = s;
                }

                // Distance mark one pixel to the left
                for ( int u = 0; u < w; ++u )
                {
                    bool l = (u > 0);
                    int i1 = (u + i);
                    var s = dfPixels[i1];

                    if ( l ) {
                        var n = dfPixels[i1-1];
                        n.x -= 1;
                        if ( n.sqrMagnitude < s.sqrMagnitude ) s = n;
                    }
                    dfPixels[i1] = s;
                }
            }
        }

        // MARK: - Pixmap<int>

        public static void DistanceTransform<T>( this Pixmap<int> df, Pixmap<T> pixmap, System.Func<T, int> conversion )
        {
            // Starts each field pixel from the conversion result. A non-negative result is kept as
            // that pixel's starting squared cost (0 for a seed), and a negative result marks the
            // pixel as unreached. Source pixels are read by the field's own index, so the source
            // needs at least as many pixels, in the same layout.
            var src = pixmap.pixels;
            var dest = df.pixels;

            int count = df.count;
            // Unreached pixels get more than any squared distance inside the field: for a 4×4
            // field this is 5*5 + 5*5 + 1 = 51, while the farthest corner is at 3² + 3² = 18.
            int infinity = ( df.w + 1 )*( df.w + 1 ) + ( df.h + 1 )*( df.h + 1 ) + 1;
            for ( int i = 0; i < count; ++i )
            {
                int value = conversion( src[ i ] );
                dest[i] = (value >= 0) ? value : infinity;
            }

            DistanceTransform( df );
        }

        public static void DistanceTransform( this Pixmap<int> im )
        {
            // Works separably on the pixel array. Each column first gets its vertical squared
            // distances. Then each row replaces every pixel with the minimum, over the row, of the
            // horizontal offset squared plus that column result. Zeros in the input act as seeds,
            // and the results are integer squared distances.
            int im_h = im.h;
            int im_w = im.w;
            int[] x_dt = im.pixels;

            int x_dtCount = im.count;

            for ( int x = 0; x < im_w; ++x )
            {
                // Walking down a column, y is the next odd number, so chained additions from a
                // smaller pixel produce squares: from 0 at row 0 over large values, rows 1, 2 and
                // 3 become 1, 4 and 9. A pixel that is not improved restarts the sequence at 1 and
                // becomes the new source.
                int y = 1;
                int ofs = x + im_w;
                while ( ofs < x_dtCount ) {
                    int max_1 = x_dt[ ofs-im_w ] + y;
                    if ( x_dt[ ofs ] > max_1 ) {
                        x_dt[ ofs ] = max_1;
                        y += 2;
                    } else {
                        y = 1;
                    }
                    ofs += im_w;
                }

                y = 1;
                // The downward walk leaves ofs one row past the end, so stepping back two rows
                // starts the upward walk at the second-to-last row, compared with the row below
                // it.
                ofs -= ( im_w + im_w );
                // The upward walk applies the same rule from below, so each pixel keeps the
                // smaller of the two vertical results.
                while ( ofs >= 0 ) {
                    int max_1 = x_dt[ ofs+im_w ] + y;
                    if ( x_dt[ ofs ] > max_1 ) {
                        x_dt[ ofs ] = max_1;
                        y += 2;
                    } else {
                        y = 1;
                    }
                    ofs -= im_w;
                }
            }

            // All of these could be a "Stack<>" class.
            var line_v = new int[im_w];
            var line_z = new int[im_w];
            var line_h = new int[im_w];
            int p = 0;

            for ( int y = 0; y < im_h; ++y ) {
                int u_end=0;

                line_v[0] = line_z[0] = 0;

                int beg = 0;
                int end = 0;

                for( int u = 1; u < im_w; ++u ) {

                    int m_i0 = x_dt[ u+p ];

                    // Pops parabolas that the new one at u already undercuts at their own start
                    // column; if every parabola is popped, the new one covers the row from column
                    // 0.
                    while( (beg - end)*(beg - end) + x_dt[ end+p ] > (beg - u)*(beg - u) + m_i0 ) {

                        u_end -= 1;
                        if ( u_end == -1 ) break;

                        end = line_v[ u_end ];
                        beg = line_z[ u_end ];
                    }

                    if ( u_end == -1 ) {
                        u_end = 0;
                        line_v[u_end] = end = u;
                        beg = line_z[0];
                    } else {
                        // u_1 is the first column after the integer intersection of the top
                        // parabola and the one at u, pushed only if it lies inside the row. For
                        // row [0, 51, 51, 0], the parabolas at 1 and 2 give u_1 of 27 and 14 and
                        // are never pushed; at u = 3, (9 + 0 - 0)/6 = 1, so u_1 = 2 and the
                        // parabola at 3 takes over from column 2.
                        int u_1 = 1 + ( u*u + m_i0 - ( end*end + x_dt[ end+p ] ) )/( 2*(u - end) );
                        if ( u_1 < im_w ) {
                            u_end += 1;
                            line_v[ u_end ] = end = u;
                            line_z[ u_end ] = beg = u_1;
                        }
                    }
                }

                System.Array.Copy( x_dt, p, line_h, 0, im_w );

                for( int u = (im_w-1); u != -1; --u ) {
                    // Writes right to left from the top parabola and pops after writing each
                    // parabola's start column; the example row becomes [0, 1, 1, 0].
                    x_dt[ u+p ] = ((u - end)*(u - end) + line_h[ end ]);

                    if ( u == beg ) {
                        u_end -= 1;
                        if ( u_end == -1 ) break;

                        end = line_v[ u_end ];
                        beg = line_z[ u_end ];
                    }
                }

                // p moves to the first pixel of the next row.
                p += im_w;
            }
        }

        // MARK: - Pixmap<float>

        public static void DistanceTransform<T>( this Pixmap<float> df, Pixmap<T> pixmap, System.Func<T, float> conversion )
        {
            // Same seeding as the int overload, with float results: negative means unreached, and
            // non-negative is the starting squared cost.
            var src = pixmap.pixels;
            var dest = df.pixels;
            int count = df.count;
            float infinity = ( df.w + 1 )*( df.w + 1 ) + ( df.h + 1 )*( df.h + 1 ) + 1;
            for ( int i = 0; i < count; ++i )
            {
                float value = conversion( src[ i ] );
                dest[i] = (value >= 0) ? value : infinity;
            }

            DistanceTransform( df );
        }

        public static void DistanceTransform( this Pixmap<float> im )
        {
            // Runs the same lower-envelope method in floating point, first over every column and
            // then over every row, leaving squared distances in place. Boundaries between
            // parabolas are real-valued and stored in z, with ±1e20 as open ends, so no integer
            // rounding is involved.
            int im_w = im.w;
            int im_h = im.h;
            // Buffers are sized for the larger of w and h so one set serves both passes, and z
            // gets one extra slot for the closing boundary.
            int n_v = Mathf.Max( im_w, im_h );

            var x_dt = im.pixels;

            // All of these could be a "Stack<>" class.
            var line = new float[ n_v ];
            int[] v = new int[ n_v ];
            float[] z = new float[ n_v + 1 ];

            for ( int x = 0; x < im_w; ++x )
            {
                // Copy column to line
                int inc = x;
                // The column is copied out first because results are written back into the same
                // pixels the envelope reads.
                for ( int y = 0; y < im_h; ++y )
                {
                    line[ y ] = x_dt[ inc ];
                    inc += im_w;
                }

                int end = im_h;
                v[ 0 ] = 0;
                z[ 0 ] = -1e20f;
                z[ 1 ] = +1e20f;
                int line_end = 0;

                for (int q = 1; q < end; ++q)
                {
                    float column_q = q*q + line[ q ];
                    while( true ) {
                        int v_line_end = v[ line_end ];
                        // newZ is where the parabola at q meets the top one; if that lies at or
                        // before the top's own start boundary, the top is hidden and is popped.
                        // The -1e20 in z[0] keeps the first parabola in place for ordinary values.
                        var newZ = ( column_q - ( v_line_end*v_line_end + line[ v_line_end ] ) ) / ( 2*(q - v_line_end) );

                        if ( newZ <= z[ line_end ]) {
                            line_end -= 1;
                            continue;
                        }

                        line_end += 1;
                        v[line_end] = q;
                        z[line_end] = newZ;
                        z[line_end+1] = +1e20f;
                        break;
                    }
                }

                // For example, column [0, 51, 51, 0] leaves vertices 0 and 3 with the boundary at
                // 1.5, so rows 0 to 3 get 0, 1, 1, 0.
                line_end = 1; // index of leftmost intersection boundary
                inc = x;
                for (int q = 0; q < end; ++q)
                {
                    while( z[ line_end ] < q ) ++line_end;
                    // line_end - 1 is the parabola whose interval contains q.
                    int v_ofs = v[ (line_end-1) ];
                    x_dt[ inc ] = ( q - v_ofs )*( q - v_ofs ) + line[ v_ofs ];
                    inc += im_w;
                }
            }

            for ( int y = 0; y < im_h; ++y )
            {
                int beg = y*im_w;
                // The row pass reads the column results just written and produces the final
                // two-dimensional values.
                System.Array.Copy(x_dt, beg, line, 0, im_w);

                int end = im_w;
                v[ 0 ] = 0;
                z[ 0 ] = -1e20f;
                z[ 1 ] = +1e20f;
                int line_end = 0;

                for ( int q = 1; q < end; ++q )
                {
                    float row_q = q*q + line[ q ];
                    while( true ) {
                        int v_line_end = v[ line_end ];
                        var newZ = ( row_q - ( v_line_end*v_line_end + line[ v_line_end ] ) ) / ( 2*(q - v_line_end) );

                        if ( newZ <= z[ line_end ]) {
                            line_end -= 1;
                            continue;
                        }

                        line_end += 1;
                        v[line_end] = q;
                        z[line_end] = newZ;
                        z[line_end+1] = +1e20f;
                        break;
                    }
                }

                line_end = 1;

                for ( int q = 0; q < end; ++q )
                {
                    while( z[ line_end ] < q ) ++line_end;
                    int v_ofs = v[ (line_end-1) ];
                    x_dt[ (q + beg) ] = ( q - v_ofs )*( q - v_ofs ) + line[ v_ofs ];
                }
            }
        }
    }
}
