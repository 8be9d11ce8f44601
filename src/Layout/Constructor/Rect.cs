/*
 * A mutable rectangle given by two coordinate pairs, (x1, y1) and (x2, y2). Clone returns a
 * separate object with the same four values.
 */
namespace MelraLin.Layout.Constructor
{
	/// <summary>
	/// Summary description for Rect.
	/// </summary>
	public class Rect
	{
		public int x1;
		public int y1;
		public int x2;
		public int y2;
		//===================================================
		public Rect()		
		{
		}

		public Rect(int x1, int y1, int x2, int y2)
		{
			this.x1 = x1;
			this.y1 = y1;
			this.x2 = x2;
			this.y2 = y2;
		}

		public Rect Clone()
		{
			Rect r = new Rect();
			r.x1 = x1;
			r.y1 = y1;
			r.x2 = x2;
			r.y2 = y2;
			return r;
		}
	}
}
