/*
 * Reads a pixel and its eight neighbours from a Pixmap into the fields C, L, R, U, D, LU, LD, RU
 * and RD, and puts outside in place of any neighbour beyond the image edge. Init copies the
 * pixmap's array reference and size once and works out the index offset of each neighbour. Each
 * GetC8 call then refreshes all nine fields for a new position. A pixmap that is later resized or
 * given a new array needs a new neighborhood.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Beldero.Utils
{
	public class PixelNeighborhood<T>
	{
		public T[]	pixels;
		public int	w;
		public int	h;
		public int	xmax;
		public int	ymax;

		public int	ofsL;
		public int	ofsR;
		public int	ofsU;
		public int	ofsD;
		public int	ofsLU;
		public int	ofsLD;
		public int	ofsRU;
		public int	ofsRD;

		// "A" Structure
		// LU U RU
		//  L C R
		// LD D RD
		public T	C;
		public T	outside;			// Value of pixels outside of the range
		public T	L;
		public T	R;
		public T	U;
		public T	D;
		public T	LU;
		public T	LD;
		public T	RU;
		public T	RD;

		//-------------------------------------------------------------------------------------
		//  Constructors
		//-------------------------------------------------------------------------------------

		public PixelNeighborhood(Pixmap<T> pm)
		{
			Init(pm, default(T));
		}

		public PixelNeighborhood(Pixmap<T> pm, T outside)
		{
			Init(pm, outside);
		}

		private void Init(Pixmap<T> pm, T outside)
		{
			pixels	= pm.pixels;
			w		= pm.w;
			h		= pm.h;
			xmax	= w - 1;
			ymax	= h - 1;

			// Index offsetting of each pixel we have access too
			ofsL	= -1;
			ofsR	= 1;
			// Up is the previous row, so with w = 5, ofsU is -5, ofsLU is -6 and ofsRD is 6.
			ofsU	= -w;
			ofsD	= w;
			ofsLU	= ofsL + ofsU;
			ofsLD	= ofsL + ofsD;
			ofsRU	= ofsR + ofsU;
			ofsRD	= ofsR + ofsD;

			this.outside	= outside;

			// C = OUTSIDE
			C		= RU = RD = D = L = LD = LU = R = U = outside;
		}

		public void GetC8(int x, int y)
		{
			// x and y must lie inside the image, because the centre is read unchecked; the edge
			// flags only guard the neighbours.
			int		i		= x + y * w;
			var		center	= pixels[i];

			bool	xL		= (x > 0);
			bool	xR		= (x < xmax);
			bool	yU		= (y > 0);
			bool	yD		= (y < ymax);

			C		= center;
			L		= xL ? pixels[i + ofsL] : outside;
			R		= xR ? pixels[i + ofsR] : outside;
			U		= yU ? pixels[i + ofsU] : outside;
			D		= yD ? pixels[i + ofsD] : outside;
			LU		= xL && yU ? pixels[i + ofsLU] : outside;
			LD		= xL && yD ? pixels[i + ofsLD] : outside;
			RU		= xR && yU ? pixels[i + ofsRU] : outside;
			RD		= xR && yD ? pixels[i + ofsRD] : outside;
		}
	}
}
