/*
 * Holds a grid of zone numbers and turns it into a Layout XML element in which each rectangle of
 * equal values becomes one spanning cell. GetXmlNode scans each row left to right. At each cell
 * not yet handled, CalculateColSpan measures the run of equal values to the right,
 * CalculateRowSpan counts the rows below that repeat that run, and FillZone marks the rectangle
 * with ProcessedCellValue so later steps skip it. GetXmlNode therefore leaves every cell holding
 * ProcessedCellValue, so work on a Clone when the values are needed again.
 */
using System;
using System.Web;
using System.Xml;
using MelraLin.Kernel;

namespace MelraLin.Layout.Constructor
{
	/// <summary>
	/// Summary description for Matrix.
	/// </summary>
	public class Matrix
	{
		/// <summary>
		/// Values indexed [row, column], that is [y, x]; the constructor takes height before width.
		/// </summary>
		protected int[,] _M;
		protected int _Width;
		protected int _Height;
		protected Constructor _Constructor;

		public static readonly int EmptyCellValue = -1000;
		/// <summary>
		/// Written by GetXmlNode over cells already emitted as part of a spanning cell, so the scan
		/// skips them.
		/// </summary>
		public static readonly int ProcessedCellValue = -1001;

		public int Width
		{
			get { return _Width; }
		}

		public int Height
		{
			get { return _Height; }
		}

		public Constructor Constructor
		{
			get { return _Constructor;	}
			set { _Constructor = value; }
		}

		/// <summary>
		/// Argument order is height then width, matching the [row, column] layout of the array.
		/// </summary>
		public Matrix(Constructor Constructor, int h, int w)
		{
			_Constructor = Constructor;
			_Width = w;
			_Height = h;
			_M = new int[_Height, _Width];
		}

		public int this[int y, int x]
		{
			get	
			{
				return _M[y, x];
			}
			set
			{
				_M[y, x] = value;
			}
		}

		/// <summary>
		/// The copy shares the same Constructor object; only the grid values are copied.
		/// </summary>
		public Matrix Clone()
		{
			Matrix tM = new Matrix(_Constructor, _Height, Width);
			for(int y = 0; y < _Height; y++)
				for(int x = 0; x < _Width; x++)
					tM[y, x] = _M[y, x];
			return tM;
		}

		public bool AreRowsIdentical(int r1, int r2)
		{
			return AreRowSegmentsIdentical(r1, r2, 0, _Width - 1);
		}
		
		/// <summary>
		/// c1 and c2 are inclusive column bounds, clamped to the grid (with width 4, c2 = 10
		/// becomes 3). The same row compares as identical before any range check. It throws when
		/// the clamped c1 is still past c2, for example c1 = 5 in a 4-wide grid.
		/// </summary>
		public bool AreRowSegmentsIdentical(int r1, int r2, int c1, int c2)
		{
			bool flag = true;
			if(r1 == r2) return flag;

			if(c1 < 0) c1 = 0;
			if(c2+1 > _Width) c2 = _Width - 1;
			if(c1 > c2) throw new Exception("Invalid Arguments");

			for(int i = c1; i < c2+1; i++)
				if(_M[r1, i] != _M[r2, i])
				{
					flag = false;
					break;
				}
			return flag;
		}
		
		public void FillRow(int r, int value)
		{
			// _Width + 1 is clamped by FillRowSegment to _Width - 1, so the whole row is filled.
			FillRowSegment(r, 0, _Width + 1, value);
		}
		
		public void FillRowSegment(int r, int c1, int c2, int value)
		{
			if(c1 < 0) c1 = 0;
			if(c2+1 > _Width) c2 = _Width - 1;
			if(c1 > c2) throw new Exception("Invalid Arguments");

			for(int i = c1; i < c2+1; i++)
				_M[r, i] = value;
		}
		
		public bool AreColumnsIdentical(int c1, int c2)
		{
			return AreColumnSegmentsIdentical(c1, c2, 0, _Height - 1);
		}
		
		/// <summary>
		/// r1 and r2 are inclusive row bounds, clamped and checked the same way as in
		/// AreRowSegmentsIdentical.
		/// </summary>
		public bool AreColumnSegmentsIdentical(int c1, int c2, int r1, int r2)
		{
			bool flag = true;
			if(c1 == c2) return flag;

			if(r1 < 0) r1 = 0;
			if(r2+1 > _Height) r2 = _Height - 1;
			if(r1 > r2) throw new Exception("Invalid Arguments");

			for(int i = r1; i < r2+1; i++)
				if(_M[i, c1] != _M[i, c2])
				{
					flag = false;
					break;
				}
			return flag;
		}
		
		/// <summary>
		/// Unlike the segment methods, c is not checked here; an out-of-range column throws from
		/// the array.
		/// </summary>
		public void FillColumn(int c, int value)
		{
			for(int i = 0; i < _Height; i++)
				_M[i, c] = value;
		}

		/// <summary>
		/// Writes the raw grid values to the current HTTP response: space-separated, one
		/// &lt;br/&gt; per row, then a rule. It needs an active HttpContext.
		/// </summary>
		public void Preview()
		{
			HttpResponse Response = HttpContext.Current.Response;

			for(int y=0; y<_Height; y++)
			{
				for(int x=0; x<_Width; x++)
					Response.Write(String.Format("{0} ", _M[y, x]));
				Response.Write("<br/>");
			}
			Response.Write("<hr/>");
		}

		public XmlNode GetXmlNode(XmlDocument xdDocument)
		{
			//==========================================
			Container.Layout tLayout = new Container.Layout();
			// The root element carries only the constructor's layout attributes; the Row elements
			// are appended below.
			tLayout.LayoutAttribute = _Constructor.LayoutAttribute;
			XmlNode xnLayout = tLayout.GetXmlNode(xdDocument);
			//==========================================
			Container.Row tRow;
			Container.Cell tCell;
			XmlNode xnRow, xnCell;
			//==========================================
			Block tmpBlock;
			int tColSpan, tRowSpan, tZone;
			int h, w;
			//==========================================
			for(h=0; h<_Height; h++)
			{
				// A Row element is added for every grid row, even when all of its cells were
				// consumed by spans from above.
				tRow = new Container.Row();
				
				xnRow = tRow.GetXmlNode(xdDocument);

				w = 0;
				while(w<_Width)
				{
					if(_M[h, w]==ProcessedCellValue)
					{
						w++;
						continue;
					}

					tZone = _M[h, w];

					// Example grid rows [5,5,7], [5,5,7], [3,3,7]. At (0,0) the colspan is 2 and
					// the rowspan is 2. At (0,2) zone 7 gets colspan 1 and rowspan 3. Row 1 then
					// yields an empty Row, and at (2,0) zone 3 gets colspan 2 and rowspan 1.
					tColSpan = CalculateColSpan(h, w);
					tRowSpan = CalculateRowSpan(h, w, w + tColSpan - 1);
					
					// Must follow both span calculations, because it overwrites the values they
					// compare.
					FillZone(h, w, tRowSpan, tColSpan, ProcessedCellValue);
					
					tCell = new Container.Cell();
					tCell.Zone    = tZone;
					tCell.RowSpan = tRowSpan;
					tCell.ColSpan = tColSpan;

					tmpBlock = _Constructor.FindBlock(tCell.Zone);

					// A zone with no matching block emits no Cell, but its columns are still
					// skipped below.
					if(tmpBlock!=null)
					{
						tCell.IsEmpty            = tmpBlock.IsEmpty;
						tCell.DX                 = tmpBlock.DX;
						tCell.DY                 = tmpBlock.DY;
						tCell.CellAttribute      = tmpBlock.CellAttribute;

						xnCell = tCell.GetXmlNode(xdDocument);

						if(!tmpBlock.IsEmpty)
						{
							// The nested constructor's XML goes inside the cell, which is how
							// layouts nest.
							if(tmpBlock.Constructor !=null && !tmpBlock.Constructor.IsEmpty)
								xnCell.AppendChild(tmpBlock.Constructor.GetXmlNode(xdDocument));
						}

						xnRow.AppendChild(xnCell);
					}
					w = w + tColSpan;
				}
				xnLayout.AppendChild(xnRow);
			}
			return xnLayout;
		}

		/// <summary>
		/// Counts the start cell plus the unbroken run of equal values to its right; row [4,4,4,2]
		/// from c = 0 gives 3.
		/// </summary>
		public int CalculateColSpan(int r, int c)
		{
			int tColSpan = 1;
			for(int i=c+1; i<_Width; i++)
				if(_M[r, c]==_M[r, i])
					tColSpan++;
				else
					break;
			return tColSpan;
		}

		/// <summary>
		/// Counts row r plus each following row whose columns c1..c2 match row r, stopping at the
		/// first mismatch.
		/// </summary>
		public int CalculateRowSpan(int r, int c1, int c2)
		{
			int tRowSpan = 1;
			for(int i=r+1; i<_Height; i++)
				if(AreRowSegmentsIdentical(r, i, c1, c2))
					tRowSpan++;
				else
					break;
			return tRowSpan;
		}

		/// <summary>
		/// Does no bounds clamping and relies on spans from the two calculators staying inside the
		/// grid.
		/// </summary>
		public void FillZone(int y, int x, int rs, int cs, int value)
		{
			for(int i=y; i<y+rs; i++)
				for(int j=x; j<x+cs; j++)
					_M[i, j]=value;
		}
	}
}
