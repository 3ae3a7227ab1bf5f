/*
 * Forces a full garbage collection and then blocks until pending finalizers have run.
 */
using System;
using UnityEngine;

namespace Beldero.Utils
{
	public static class RuntimeAssets
	{
		public static void GCCollect()
		{
			GC.Collect();
			GC.WaitForPendingFinalizers();
		}
	}
}
