using System.Xml;
using MelraLin.Kernel;

namespace MelraLin.Layout.Constructor
{
	public class Block
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public Block ()
		{
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="xnNode">XMl for import</param>
		public Block (XmlNode xnNode, int gridx, int gridy)
		{
			_ID = CUtil.GetNodeAttribute (xnNode, "id");
			// zone, left, top, w and h are required integers; a missing or non-numeric value
			// throws FormatException from the constructor.
			_Zone = int.Parse (CUtil.GetNodeAttribute (xnNode, "zone"));
			_IsEmpty = false;
			_CellAttribute = new Attributes.CellAttribute (xnNode);
			int left = int.Parse (CUtil.GetNodeAttribute (xnNode, "left"));
			int top = int.Parse (CUtil.GetNodeAttribute (xnNode, "top"));
			// Stored w and h are one less than the extent, so a block with w="99" spans 100 units;
			// LayoutConverter writes them with the matching minus one.
			int width = int.Parse (CUtil.GetNodeAttribute (xnNode, "w")) + 1;
			int height = int.Parse (CUtil.GetNodeAttribute (xnNode, "h")) + 1;
			_OldRect = new Rect (left, top, left + width, top + height);
			// OldRect keeps the unscaled coordinates; only the clone is converted to grid cells.
			_Rect = OldRect.Clone ();
			// Grid coordinates are truncated toward zero: with gridx 10, left 25 and w 49 give x1
			// 2 and x2 (25+50)/10 = 7.
			_Rect.x1 = (int) ((double) _Rect.x1 / (double) gridx);
			_Rect.y1 = (int) ((double) _Rect.y1 / (double) gridy);
			_Rect.x2 = (int) ((double) _Rect.x2 / (double) gridx);
			_Rect.y2 = (int) ((double) _Rect.y2 / (double) gridy);

			XmlNode Constructor = xnNode.SelectSingleNode ("Constructor");

			// An empty Constructor child is ignored so no nested matrix is built for it.
			if (Constructor != null && Constructor.ChildNodes.Count > 0)
				_Constructor = new Constructor (Constructor, gridx, gridy);
		}

		#region Empty block safe
		/// <summary>
		/// Shared across all constructors in the process; each empty block takes a new negative
		/// zone (-1, -2, ...), so it never collides with non-negative real zones and does not reset
		/// between layouts.
		/// </summary>
		protected static int MaxEmptyZoneIndex = -1;
		/// <summary>
		/// Construct empty block 
		/// </summary>
		/// <returns>Empty block</returns>
		public static Block EmptyBlock ()
		{
			Block EB = new Block ();
			EB.IsEmpty = true;
			// Post-decrement: the first empty block gets -1.
			EB.Zone = MaxEmptyZoneIndex--;
			return EB;
		}
		#endregion

		#region Properties
		/// <summary>
		/// ID attribute 
		/// </summary>
		protected string _ID;
		/// <summary>
		/// ID attribute 
		/// </summary>
		public string ID
		{
			get { return this._ID; }
			set { this._ID = value; }
		}

		/// <summary>
		/// ZONE attribute 
		/// </summary>
		/// <remarks>Important</remarks>
		protected int _Zone;
		/// <summary>
		/// ZONE attribute 
		/// </summary>
		/// <remarks>Important</remarks>
		public int Zone
		{
			get { return this._Zone; }
			set { this._Zone = value; }
		}

		/// <summary>
		/// is Empty? indicator 
		/// </summary>
		protected bool _IsEmpty = false;
		/// <summary>
		/// is Empty? indicator 
		/// </summary>
		public bool IsEmpty
		{
			get { return this._IsEmpty; }
			set { this._IsEmpty = value; }
		}

		/// <summary>
		/// Block attributes
		/// </summary>
		protected Attributes.CellAttribute _CellAttribute;
		/// <summary>
		/// Block attributes
		/// </summary>
		public Attributes.CellAttribute CellAttribute
		{
			get { return this._CellAttribute; }
			set { this._CellAttribute = value; }
		}

		/// <summary>
		/// SubConstructor
		/// </summary>
		protected Constructor _Constructor = null;
		/// <summary>
		/// SubConstructor
		/// </summary>
		public Constructor Constructor
		{
			get { return this._Constructor; }
			set { this._Constructor = value; }
		}

		/// <summary>
		/// Block rectangle in grid
		/// </summary>
		protected Rect _Rect;
		/// <summary>
		/// Block rectangle in grid
		/// </summary>
		public Rect Rect
		{
			get { return this._Rect; }
			set { this._Rect = value; }
		}

		/// <summary>
		/// Old block rectangle in real coordinates
		/// </summary>
		protected Rect _OldRect;
		/// <summary>
		/// Old block rectangle in real coordinates
		/// </summary>
		public Rect OldRect
		{
			get { return this._OldRect; }
			set { this._OldRect = value; }
		}

		/// <summary>
		/// DX relative in work space
		/// </summary>
		protected double _DX;
		/// <summary>
		/// DX relative in work space
		/// </summary>
		public double DX
		{
			get { return this._DX; }
			set { this._DX = value; }
		}

		/// <summary>
		/// DY relative in work space
		/// </summary>
		protected double _DY;
		/// <summary>
		/// DY relative in work space
		/// </summary>
		public double DY
		{
			get { return this._DY; }
			set { this._DY = value; }
		}
		#endregion
		#region Helper methods
		/// <summary>
		/// Check if block contains cell
		/// </summary>
		/// <param name="y">Y in matrix</param>
		/// <param name="x">X in matrix</param>
		/// <returns>true if cell contains</returns>
		public bool Contains (int y, int x)
		{
			// Half-open rectangle: x2 and y2 are exclusive, so adjacent blocks sharing an edge do
			// not both claim a cell.
			return _Rect.x1 <= x && x < _Rect.x2 && _Rect.y1 <= y && y < _Rect.y2;
		}
		#endregion
	}
}
