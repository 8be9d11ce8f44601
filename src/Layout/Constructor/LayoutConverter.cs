/*
 * Turns a container layout of rows and cells into a Constructor element of Block nodes in
 * grid-snapped coordinates. Convert first places each cell's zone into a matrix at the first free
 * slot, then walks the cells again. For each cell it measures the fractional offset from the cells
 * above and to the left, scales that by the snapped size, and writes a Block. Nested layouts
 * repeat this through new LayoutConverter instances.
 */
using System;
using System.Xml;
using System.Web;
using MelraLin.Kernel;

namespace MelraLin.Layout.Constructor
{
	internal class LayoutConverter
	{
		public LayoutConverter (Container.Layout Layout, double Width, double Height,
		                        int gridx, int gridy)
		{
			_Layout = Layout;
			_Width = Width;
			_Height = Height;
			_gridx = gridx;
			_gridy = gridy;

			// Snaps the total size to a multiple of the grid step, e.g. width 1000 with gridx 30
			// gives 33 steps, 990.
			_dW = Math.Round (_Width / _gridx) * _gridx;
			_dH = Math.Round (_Height / _gridy) * _gridy;
		}

		public XmlNode Convert (XmlDocument xdDocument)
		{
          XmlNode Result = xdDocument.CreateElement ("Constructor");
			if (_Layout.LayoutAttribute != null)
				_Layout.LayoutAttribute.Export (Result);
			int cc = GetCellCount ();
			int rc = GetRowCount ();
			// A layout with no rows or cells yields a Constructor element with only its layout
			// attributes.
			if (cc == 0 || rc == 0)
				return Result;
			
			_DeltaX = 1.0 / cc;
			_DeltaY = 1.0 / rc;

			int tempY;
			int tempX;
			double left;
			double top;

			Matrix Temp = new Matrix (null, rc, cc);
			Temp.FillZone (0, 0, rc, cc, Matrix.EmptyCellValue);

			foreach (Container.Row Row in _Layout.Rows)
			{
				foreach (Container.Cell Cell in Row.Cells)
				{
					// A cell with no stored fraction gets an even share, e.g. a colspan of 2 out
					// of 3 columns gives 2/3.
					if (Cell.DX == 0.0)
						Cell.DX = _DeltaX * Cell.ColSpan;
					if (Cell.DY == 0.0)
						Cell.DY = _DeltaY * Cell.RowSpan;

					// Cells are placed in row and cell order at the first empty slot found in
					// row-major order, so spans in earlier rows reserve the slots below them.
					GetTopCorner (Temp, out tempY, out tempX, Matrix.EmptyCellValue);
					Temp.FillZone (tempY, tempX, Cell.RowSpan, Cell.ColSpan, Cell.Zone);
				}
			}
			foreach (Container.Row Row in _Layout.Rows)
			{
				foreach (Container.Cell Cell in Row.Cells)
				{
					GetTopCorner (Temp, out tempY, out tempX, Cell.Zone);
					HttpContext.Current.Trace.Warn ("[LC]", string.Format ("{0}, {1}, {2}", Cell.Zone, Cell.DX, Cell.DY));

					GetDimensions (Temp, tempY, tempX, out top, out left);
					// Vacuum cells still occupy matrix space and offset their neighbours, but
					// produce no Block.
					if (Cell.Type != Container.CellTypeEnum.Vacuum)
						Result.AppendChild (GetBlockNode (xdDocument, Cell, left, top));
				}
			}
			return Result;
		}

		/// <summary>
		/// Найти левый верхний элемент матрицы со значением V
		/// </summary>
		/// <param name="Y">Y coord</param>
		/// <param name="X">X coord</param>
		/// <param name="V">Иcковое значение</param>
		protected void GetTopCorner (Matrix M, out int Y, out int X, int V)
		{
			// Scans row by row and returns the first match, or -1, -1 when no cell holds V.
			X = Y = 0;
			for (int r = 0; r < M.Height; r++)
				for (int c = 0; c < M.Width; c++)
					if (M[r, c] == V)
					{
						X = c;
						Y = r;
						return;
					}
			X = Y = -1;
		}

		/// <summary>
		/// Получить координаты левього верхнего угла ячейки со значением V
		/// </summary>
		protected void GetDimensions (Matrix M, int Y, int X, out double DY, out double DX)
		{
			DX = DY = 0.0;
			int temp;
			int pt = int.MaxValue;
			Container.Cell C;
			for (int r = 0; r < Y; r++)
			{
				temp = M[r, X];
				C = _Layout.FindCell (temp);
				if (C == null)
					throw new Exception ("Unparsed cell");
				// A cell spanning several consecutive slots is counted once, because only changes
				// of zone add its fraction.
				if (temp != pt)
					DY += C.DY;
				pt = temp;
			}
			pt = int.MaxValue;
			for (int c = 0; c < X; c++)
			{
				temp = M[Y, c];
				C = _Layout.FindCell (temp);
				if (C == null)
					throw new Exception ("Unparsed cell");
				if (temp != pt)
					DX += C.DX;
				pt = temp;
			}
		}

		/// <summary>
		/// Сгенерировать узел Block для матрицы
		/// </summary>
		protected XmlNode GetBlockNode (XmlDocument xdDocument, Container.Cell Cell, double left, double top)
		{
			XmlNode Result = xdDocument.CreateElement ("Block");
			int l = (int) Apply2GridX (left * _dW);
			int t = (int) Apply2GridY (top * _dH);
			// The right and bottom edges are snapped too, so each block ends where the next
			// begins. Minus one matches Block, which adds one back when reading w and h.
			int w = (int) Apply2GridX ((left + Cell.DX) * _dW) - l - 1;
			int h = (int) Apply2GridY ((top + Cell.DY) * _dH) - t - 1;
			CUtil.SetNodeAttribute (Result, "id", "");
			CUtil.SetNodeAttribute (Result, "zone", Cell.Zone.ToString ());
			CUtil.SetNodeAttribute (Result, "left", l.ToString ());
			CUtil.SetNodeAttribute (Result, "top", t.ToString ());
			CUtil.SetNodeAttribute (Result, "w", w.ToString ());
			CUtil.SetNodeAttribute (Result, "h", h.ToString ());
			
			if (Cell.CellAttribute != null)
				Cell.CellAttribute.Export (Result);

			if (Cell.HasInnerLayout)
			{
				foreach (Container.Layout L in Cell.Layouts)
				{
					// Inner layouts are converted against the same overall width and height as
					// this layout, not the cell's size.
					LayoutConverter LC = new LayoutConverter (L, _Width, _Height,
					                                          _gridx, _gridy);
					
					Result.AppendChild (LC.Convert (xdDocument));
				}
			}
			return Result;
		}

		/// <summary>
		/// Количество колонок в первой строке
		/// </summary>
		protected int GetCellCount ()
		{
			int Result = 0;
			// A layout with no rows has no cells.
			if (_Layout.Rows.Count == 0)
				return Result;
			Container.Row Row = (Container.Row) _Layout.Rows[0];
			if (Row == null)
				return Result;
			foreach (Container.Cell Cell in Row.Cells)
				Result += Cell.ColSpan;
			return Result;
		}

		/// <summary>
		/// Количество строк матрицы
		/// </summary>
		protected int GetRowCount ()
		{
			return _Layout.Rows.Count;
		}

		protected double Apply2GridX(double V)
		{
			// Math.Round rounds midpoints to even, so 15 with step 30 snaps to 0 and 45 snaps to
			// 60.
			return Math.Round (V / _gridx) * _gridx;
		}

		protected double Apply2GridY(double V)
		{
			return Math.Round (V / _gridy) * _gridy;
		}

		protected Container.Layout _Layout;
		protected int _gridx;
		protected int _gridy;
		protected double _Width;
		protected double _Height;
		protected double _dW;
		protected double _dH;
		protected double _DeltaX;
		protected double _DeltaY;
	}
}
