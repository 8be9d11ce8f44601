/*
 * Orders WebPart objects by ascending Order, for use by IComparer-based sorts.
 */
using System;
using System.Collections;

namespace MelraLin.Kernel
{
	public class WebPartComparer : IComparer
	{
		public	int Compare(object A, object B)
		{
			// Both arguments must be WebPart instances, or the casts throw InvalidCastException.
			WebPart WA = (WebPart) A;
			WebPart WB = (WebPart) B;
			return  WA.Order.CompareTo (WB.Order);
		}

	}
}
