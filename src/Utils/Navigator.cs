/*
 * Pager control for a list of items. InitByPage or InitByItem stores a position, item count and
 * page size in fields and calls Apply, which clamps the start item, derives the last item shown
 * and the start of the final page, and sets the caption, tooltips, and the enabled state and image
 * of the four buttons. NavigationButtonClick reads the same fields to pick a target page and item
 * and raises OnEvent. The fields are not kept between requests, so an Init call must run earlier
 * in the same request than the click handler.
 */
using System;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.ComponentModel;

namespace MelraLin.Utils
{
	public abstract class Navigator : System.Web.UI.UserControl, IEvent
	{
		protected System.Web.UI.WebControls.ImageButton ibFirstPage;
		protected System.Web.UI.WebControls.ImageButton ibPrevPage;
		protected System.Web.UI.WebControls.ImageButton ibNextPage;
		protected System.Web.UI.WebControls.ImageButton ibLastPage;
		protected System.Web.UI.WebControls.Label lblPageInfo;
		protected System.Web.UI.HtmlControls.HtmlTable tblNavigator;

		private string _FirstActivePath		= "Images/first_page.gif";
		private string _FirstInactivePath	= "Images/first_page_un.gif";

		[Bindable(true),
		Category("Misc")]
		public string FirstActivePath
		{
			get { return _FirstActivePath; }
			set { _FirstActivePath = value; }
		}

		[Bindable(true),
		Category("Misc")]
		public string FirstInactivePath
		{
			get { return _FirstInactivePath; }
			set { _FirstInactivePath = value; }
		}

		private string _PreviousActivePath		= "Images/prev_page.gif";
		private string _PreviousInactivePath	= "Images/prev_page_un.gif";

		[Bindable(true),
		Category("Misc")]
		public string PreviousActivePath
		{
			get { return _PreviousActivePath; }
			set { _PreviousActivePath = value; }
		}

		[Bindable(true),
		Category("Misc")]
		public string PreviousInactivePath
		{
			get { return _PreviousInactivePath; }
			set { _PreviousInactivePath = value; }
		}

		private string _NextActivePath	= "Images/next_page.gif";
		private string _NextInactivePath	= "Images/next_page_un.gif";

		[Bindable(true),
		Category("Misc")]
		public string NextActivePath
		{
			get { return _NextActivePath; }
			set { _NextActivePath = value; }
		}

		[Bindable(true),
		Category("Misc")]
		public string NextInactivePath
		{
			get { return _NextInactivePath; }
			set { _NextInactivePath = value; }
		}

		private string _LastActivePath		= "Images/last_page.gif";
		private string _LastInactivePath		= "Images/last_page_un.gif";

		[Bindable(true),
		Category("Misc")]
		public string LastActivePath
		{
			get { return _LastActivePath; }
			set { _LastActivePath = value; }
		}

		[Bindable(true),
		Category("Misc")]
		public string LastInactivePath
		{
			get { return _LastInactivePath; }
			set { _LastInactivePath = value; }
		}


		/// <summary>
		/// iStartItem and iStopItem are zero-based indexes of the first and last items shown, and
		/// iLastItem is the first item of the final page; iCurrentPage and iPageCount are set only
		/// by InitByPage.
		/// </summary>
		protected int iCurrentPage;
		protected int iPageCount;

		protected int iStartItem;
		protected int iStopItem;
		protected int iLastItem;
		protected int iItemCount;
		protected int iItemsPerPage;

		public int StartItem
		{ get { return iStartItem; } }

		public int StopItem
		{ get { return iStopItem; } }

		public int LastItem
		{ get { return iLastItem; } }

#region Event

		int _ItemIndex;
		public int ItemIndex { 
			get { return _ItemIndex; }
			set { _ItemIndex = value; }
		}

		int _PageIndex;
		public int PageIndex { 
			get { return _PageIndex; }
			set { _PageIndex = value; }
		}

		event EventHandler Event;

		public event EventHandler OnEvent
		{
			add
			{
				lock (this) { Event += value; }
			}
			remove
			{
				lock (this) { Event -= value; }
			}
		}

		/// <summary>
		/// Does nothing without handlers; otherwise sends the command and argument in a new
		/// CEventArgs with this control as sender.
		/// </summary>
		public void RaiseEvent(string command, object argument)
		{
			if (Event != null)
			{
				CEventArgs e = new CEventArgs();
				e.command = command;
				e.argument = argument;
				Event( this, e );
			}
		}

#endregion

		private void Page_Load(object sender, EventArgs e)
		{
			// Put user code to initialize the page here
		}

		#region Web Form Designer generated code
		
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

		/// <summary>
		/// A start that is negative or past the end becomes 0: start 35 with 23 items gives 0.
		/// </summary>
		protected void GetStartItem()
		{
			if ( iStartItem < 0 || iStartItem + 1 > iItemCount)
				iStartItem = 0;
		}

		/// <summary>
		/// Last index on the page, capped at the final item: start 20, 10 per page and 23 items
		/// gives 22, while start 0 gives 9.
		/// </summary>
		protected void GetStopItem()
		{
			iStopItem = (iStartItem + iItemsPerPage < iItemCount) ? iStartItem + iItemsPerPage - 1 : iItemCount - 1;
		}

		/// <summary>
		/// With 23 items at 10 per page this is floor(22 / 10) * 10 = 20.
		/// </summary>
		protected void GetLastItem()
		{
			iLastItem = (int) Math.Floor( (double) (iItemCount - 1) / iItemsPerPage ) * iItemsPerPage;
		}

		/// <summary>
		/// Clamps the page into 0..pageCount-1, upper bound first, so a negative page or zero items
		/// both end at page 0. Example: page 5, 23 items and size 10 give 3 pages, page 2, start 20
		/// and stop 22, and the method returns 2.
		/// </summary>
		public int InitByPage( int CurrentPage, int ItemCount, int PageSize)
		{
			iCurrentPage = CurrentPage;
			iPageCount = (int) Math.Ceiling( (double) ItemCount / (double) PageSize );
			if ( iCurrentPage + 1 > iPageCount)
				iCurrentPage = iPageCount - 1;
			if ( iCurrentPage < 0)
				iCurrentPage = 0;
			iStartItem = iCurrentPage * PageSize;
			iItemCount = ItemCount;
			iItemsPerPage = PageSize;

			Apply();

			return iCurrentPage;
		}

		/// <summary>
		/// Leaves iCurrentPage and iPageCount as they were, so page targets from
		/// NavigationButtonClick come from their earlier values.
		/// </summary>
		public void InitByItem( int StartItem, int ItemCount, int ItemsPerPage)
		{
			iStartItem = StartItem;
			iItemCount = ItemCount;
			iItemsPerPage = ItemsPerPage;

			Apply();
		}

		protected void Apply()
		{
			GetStartItem();
			GetStopItem();
			GetLastItem();

			// The pager table is hidden when all items fit on one page, and when there are no
			// items.
			if ( iItemCount <= iItemsPerPage)
				tblNavigator.Visible = false;
			else
				tblNavigator.Visible = true;

			string Items = Kernel.Translation.Globale.Translate( "nvg_Items", "Items" );
			string Of = Kernel.Translation.Globale.Translate( "nvg_Of", "Of" );

			// Shows one-based positions: start 20, stop 22 and 23 items display Items 21 - 23 Of
			// 23 when the words are Items and Of.
			lblPageInfo.Text = string.Format( "{3}&nbsp;{0}&nbsp;-&nbsp;{1}&nbsp;{4}&nbsp;{2}", (iStartItem + 1), (iStopItem + 1), iItemCount, Items, Of  );
			ibFirstPage.ToolTip	= Kernel.Translation.Globale.Translate( "nvg_FirstPage", "First Page" );
			ibPrevPage.ToolTip	= Kernel.Translation.Globale.Translate( "nvg_PreviousPage", "Previous Page" );
			ibNextPage.ToolTip	= Kernel.Translation.Globale.Translate( "nvg_NextPage", "Next Page" );
			ibLastPage.ToolTip	= Kernel.Translation.Globale.Translate( "nvg_LastPage", "Last Page" );

			// First
			if ( iStartItem > 0 )
			{
				// First and Previous are live only when the page does not begin at item 0.
				ibFirstPage.Enabled = true;
				ibFirstPage.ImageUrl = FirstActivePath;
				ibPrevPage.Enabled = true;
				ibPrevPage.ImageUrl = PreviousActivePath;
			}
			else
			{
				ibFirstPage.Enabled = false;
				ibFirstPage.ImageUrl = FirstInactivePath;
				ibPrevPage.Enabled = false;
				ibPrevPage.ImageUrl = PreviousInactivePath;

			}

			// Next
			if ( iStartItem + iItemsPerPage < iItemCount )
			{
				// Live only while items remain past this page: with start 20 and 10 per page, 30
				// is not below 23, so both buttons are off.
				ibNextPage.Enabled = true;
				ibNextPage.ImageUrl = NextActivePath;
				ibLastPage.Enabled = true;
				ibLastPage.ImageUrl = LastActivePath;

			}
			else
			{
				ibNextPage.Enabled = false;
				ibNextPage.ImageUrl = NextInactivePath;
				ibLastPage.Enabled = false;
				ibLastPage.ImageUrl = LastInactivePath;
			}

		}

		/// <summary>
		/// The command name is matched in upper case; an unknown name leaves PageIndex and
		/// ItemIndex unchanged but still raises the event, with the name in its original case and
		/// the page index as argument.
		/// </summary>
		protected void NavigationButtonClick( object sender, CommandEventArgs e)
		{
			switch ( e.CommandName.ToUpper())
			{
				case "FIRST":
					_PageIndex = 0;
					_ItemIndex = 0;
					break;
				case "PREVIOUS":
					_PageIndex = Math.Max( iCurrentPage - 1, 0);
					// Can go below 0, e.g. start 5 with 10 per page gives -5; GetStartItem turns
					// that into 0 if it comes back through InitByItem.
					_ItemIndex = iStartItem - iItemsPerPage;
					break;
				case "NEXT":
					_PageIndex = Math.Min( iCurrentPage + 1, iPageCount - 1);
					_ItemIndex = iStartItem + iItemsPerPage;
					break;
				case "LAST":
					_PageIndex = iPageCount - 1;
					_ItemIndex = iLastItem;
					break;
			}
			RaiseEvent( e.CommandName, _PageIndex );
		}
	}
}
