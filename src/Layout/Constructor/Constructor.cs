using System;
using System.Xml;
using System.Collections;
using System.Web;
using MelraLin.Kernel;

namespace MelraLin.Layout.Constructor
{
	public class Constructor
	{

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="xnNode">Xml for import</param>
		public Constructor (XmlNode xnNode, int gridx, int gridy)
		{
			this.gridx = gridx;
			this.gridy = gridy;
			_LayoutAttribute = new Attributes.LayoutAttribute (xnNode);
			// Order matters: the matrix needs parsed blocks, relative sizes are measured on the
			// filled unoptimized matrix, and optimizing last keeps those sizes.
			PrepareBlocks (xnNode);
			PrepareMatrix ();
			SaveRelativeSizes ();
			OptimizeMatrix ();
		}

		/// <summary>
		/// Construct new XML node
		/// </summary>
		/// <param name="xdDocument">Root document</param>
		/// <returns>New XML node</returns>
		public XmlNode GetXmlNode (XmlDocument xdDocument)
		{
			return _OptMatrix.GetXmlNode(xdDocument);
		}

		/// <summary>
		/// Preparing block collection
		/// </summary>
		/// <param name="xnNode">XML for import</param>
		protected void PrepareBlocks (XmlNode xnNode)
		{
			XmlNodeList Blocks = xnNode.SelectNodes ("Block");
			foreach (XmlNode Node in Blocks)
				this.Blocks.Add (new Block (Node, gridx, gridy));
		}

		/// <summary>
		/// Find block by zone
		/// </summary>
		/// <param name="Zone">Zone index</param>
		/// <returns>Block with specifed zone</returns>
		public Block FindBlock (int Zone)
		{
			// First match wins if two blocks share a zone number.
			foreach (Block B in _Blocks)
				if (B.Zone == Zone)
					return B;
			return null;
		}

		/// <summary>
		/// Save information about relative sizes
		/// </summary>
		protected void SaveRelativeSizes ()
		{
			_Temp = _Matrix.Clone ();
			int w = _Temp.Width;
			int h = _Temp.Height;

			int cs;
			int rs;
			int z;
			Block B;
			for (int y = 0; y < h; y++)
				for (int x = 0; x < w; x++)
				{
					z = _Temp[y, x];
					// Cells already covered by an earlier span are skipped so each zone is
					// measured once, from its top-left cell.
					if (z == Matrix.ProcessedCellValue)
						continue;
					cs = _Temp.CalculateColSpan (y, x);
					// Row span is measured over the columns found for this cell, x to x+cs-1
					// inclusive.
					rs = _Temp.CalculateRowSpan (y, x, x + cs - 1);
					_Temp.FillZone (y, x, rs, cs, Matrix.ProcessedCellValue);
					B = FindBlock (z);
					if (B != null)
					{
						// Fractions of the whole matrix: a zone 3 wide in a 12-wide matrix gets DX
						// 0.25.
						B.DX = (double) cs / w;
						// Requires an active HttpContext; outside a request this throws.
						HttpContext.Current.Trace.Warn ("[LCo]cs", cs.ToString ());
						HttpContext.Current.Trace.Warn ("[LCo]dx", B.DX.ToString ());
						B.DY = (double) rs / h;
					}
				}
		}

		/// <summary>
		/// Prepare information matrix. Fill and co-ordinates corection
		/// </summary>
		protected void PrepareMatrix ()
		{
			int minx, maxx;
			int miny, maxy;
			// With no blocks the minimum stays int.MaxValue and the maximum int.MinValue, so the
			// subtractions below overflow and the matrix size is meaningless.
			minx = miny = int.MaxValue;
			maxx = maxy = int.MinValue;
			foreach (Block B in _Blocks)
			{
				if (minx > B.Rect.x1)
					minx = B.Rect.x1;
				if (miny  > B.Rect.y1)
					miny  = B.Rect.y1;
				if (maxx  < B.Rect.x2)
					maxx = B.Rect.x2;
				if (maxy < B.Rect.y2)
					maxy = B.Rect.y2;
			}

			foreach (Block B in _Blocks)
			{
				// Shifts all blocks so the leftmost and topmost edge sits at zero, keeping the
				// matrix free of unused leading rows and columns.
				B.Rect.x1 -= minx;
				B.Rect.x2 -= minx;
				B.Rect.y1 -= miny;
				B.Rect.y2 -= miny;
			}

			_Matrix = new Matrix (this, maxy - miny, maxx - minx);

			FillMatrix ();
		}

		/// <summary>
		/// Fill informational matrix
		/// </summary>
		protected void FillMatrix ()
		{
			Block B;
			for (int y = 0; y < _Matrix.Height; y++)
				for (int x = 0; x < _Matrix.Width; x++)
				{
					// Overlapping blocks resolve to the first in the list.
					B = GetContainer (y, x);
					if (B != null)
						_Matrix[y, x] = B.Zone;
					else
						_Matrix[y, x] = Matrix.EmptyCellValue;
				}
			
			// Second pass: gaps are filled with empty blocks only after all real zones are placed,
			// so span calculations see the final real layout.
			for (int y = 0; y < _Matrix.Height; y++)
				for (int x = 0; x < _Matrix.Width; x++)
					if (_Matrix[y, x] == Matrix.EmptyCellValue)
						ConstructEmptyBlock (y, x);
		}

		/// <summary>
		/// Construct empty blocks in information matrix
		/// </summary>
		/// <param name="r">Row index</param>
		/// <param name="c">Column index</param>
		protected void ConstructEmptyBlock (int r, int c)
		{
			Block EB = Block.EmptyBlock ();
			int width = _Matrix.CalculateColSpan (r, c);
			int left = c;
			int right = left + width - 1;
			// On the last row there is no row below to compare, so only this row segment is
			// filled.
			if (r == _Matrix.Height - 1)
				_Matrix.FillRowSegment (r, left, right, EB.Zone);
			else
			{
				bool ok = false;
				for (int y = r; y < _Matrix.Height - 1; y++)
				{
					// Rows are compared before filling: the empty block grows downward while the
					// next row has the same segment, and the row where it differs is still filled
					// before stopping.
					ok = _Matrix.AreRowSegmentsIdentical (y, y + 1, left, right);
					_Matrix.FillRowSegment (y, left, right, EB.Zone);
					if (!ok)
						break;
				}
				// When every compared pair matched, the loop stopped short of the last row, so it
				// is filled here.
				if (ok)
					_Matrix.FillRowSegment (_Matrix.Height - 1, left, right, EB.Zone);
			}
			// Empty blocks join the collection so FindBlock and GetContainer see them like real
			// zones.
			_Blocks.Add (EB);
		}

		/// <summary>
		/// Optimize information matrix
		/// </summary>
		protected void OptimizeMatrix ()
		{
			_Temp = _Matrix.Clone ();
			int oldH = _Temp.Height;
			int oldW = _Temp.Width;
			int newH = oldH;
			int newW = oldW;
			// A row identical to the one below is marked processed and dropped; only the last of a
			// run of equal rows remains.
			for (int y = 0; y < _Temp.Height - 1; y++)
				if (_Temp.AreRowsIdentical (y, y + 1))
				{
					newH--;
					_Temp.FillRow (y, Matrix.ProcessedCellValue);
				}

			// Columns are compared after rows are marked, so fully processed rows never prevent a
			// column merge.
			for (int x = 0; x < _Temp.Width - 1; x++)
				if (_Temp.AreColumnsIdentical (x, x + 1))
				{
					newW--;
					_Temp.FillColumn (x, Matrix.ProcessedCellValue);
				}
			_OptMatrix = new Matrix (this, newH, newW);

			int nc;
			bool bAllEmpty;
			int r = 0;
			for (int y = 0; y < _Temp.Height; y++)
			{
				nc = 0;
				bAllEmpty = true;
				// Non-processed cells are packed left to right; this assumes every kept row has
				// the same count, newW.
				for (int x = 0; x < _Temp.Width; x++)
					if (_Temp[y, x] != Matrix.ProcessedCellValue)
					{
						bAllEmpty = false;
						_OptMatrix[r, nc] = _Temp[y, x];
						nc++;
					}
				if (!bAllEmpty)
					r++;
			}
		}
		/// <summary>
		/// Return block in this constructor workspace
		/// </summary>
		/// <param name="y">Row index</param>
		/// <param name="x">Column index</param>
		/// <returns>Block containing the cell, or null</returns>
		protected Block GetContainer (int y, int x)
		{
			foreach (Block B in _Blocks)
				if (B.Contains (y, x))
					return B;
			return null;
		}

		#region Properties

		/// <summary>
		/// Blocks collection
		/// </summary>
		protected ArrayList _Blocks = new ArrayList ();
		/// <summary>
		/// Blocks collection
		/// </summary>
		public ArrayList Blocks
		{
			get { return this._Blocks; }
			set { this._Blocks = value; }
		}

		/// <summary>
		/// Service information matrix
		/// </summary>
		protected Matrix _Matrix;

		/// <summary>
		/// Temporary informational matrix
		/// </summary>
		protected Matrix _Temp;

		/// <summary>
		/// Optimized information matrix
		/// </summary>
		/// <remarks>This matrix save blocks zone indexes</remarks>
		protected Matrix _OptMatrix;

		/// <summary>
		/// Grid step along X
		/// </summary>
		protected int gridx;
		/// <summary>
		/// Grid step along Y
		/// </summary>
		protected int gridy;

		/// <summary>
		/// Attribute of constructor node
		/// </summary>
		protected Attributes.LayoutAttribute _LayoutAttribute = null;
		/// <summary>
		/// Attribute of constructor node
		/// </summary>
		public Attributes.LayoutAttribute LayoutAttribute
		{
			get { return this._LayoutAttribute; }
			set { this._LayoutAttribute = value; }
		}


		/// <summary>
		/// If we really to construct code?
		/// </summary>
		public bool IsEmpty
		{
			get
			{
				// True only when no block exists; constructed empty blocks count as blocks.
				return _Blocks.Count == 0;
			}
		}
		#endregion
	}
}
