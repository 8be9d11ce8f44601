/*
 * Pages any enumerable by hand. Init stores the data, item count and page size, computes the page
 * count and clamps the current page index kept in view state. DataSource then returns a new
 * ArrayList holding only the current page's items, and it throws until Init has run.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Collections;
using System.Web.UI.WebControls;

namespace MelraLin.Utils
{
	public class DataListPager
	{
		protected StateBag _ViewState;
		
		protected int _PageSize;
		protected int _ItemCount;

		protected IEnumerable _DataSource;

		public IEnumerable DataSource
		{
			get { return ApplyDataSource(); }
		}
		
		protected int iStartItem;
		protected int iStopItem;

		protected int iPageCount;

		private bool IsInitialized = false;

		#region public int CurrentPageIndex
		/// <summary>
		/// Stored in view state under "DLP_CurrentPageIndex"; it reads as 0 when absent.
		/// </summary>
		public int CurrentPageIndex
		{
			get 
			{
				object o = _ViewState["DLP_CurrentPageIndex"];
				int i;
				if (o != null)
					i = (int)o;
				else
					i = 0;

				return i;
			}
			set { _ViewState["DLP_CurrentPageIndex"] = value; }
		}
		#endregion

		#region public DataListPager()
		public DataListPager(StateBag ViewState)
		{
			_ViewState = ViewState;
		}
		#endregion
		
		#region public void Init()
		public void Init(IEnumerable DataSource, int ItemCount, int PageSize)
		{
			_DataSource = DataSource;
			_ItemCount = ItemCount;
			_PageSize    = PageSize;

			//=============
			iPageCount = (int)Math.Ceiling((double) _ItemCount / _PageSize);

			//============================
			int ci = CurrentPageIndex;
			// With 25 items and 10 per page there are 3 pages, so a stored index of 5 becomes 2.
			// With 0 items the page count is 0, and the index ends at 0 after the second check.
			if ((ci+1) > iPageCount) ci = iPageCount - 1;
			if (ci < 0) ci = 0;
			CurrentPageIndex = ci;
			//============================
			
			IsInitialized = true;
		}
		#endregion

		protected IEnumerable ApplyDataSource()
		{
			if (!IsInitialized)
				throw new Exception("DataListPager has not been initialized yet");

			// Page 2 of size 10 with 25 items takes indexes 20 to 24. ItemCount caps the range
			// even if the source holds more, and the whole source is enumerated on each call.
			iStartItem = CurrentPageIndex * _PageSize;
            iStopItem = iStartItem + _PageSize < _ItemCount ? iStartItem + _PageSize : _ItemCount;

			ArrayList ar = new ArrayList();
			IEnumerator iEnum = _DataSource.GetEnumerator();
			for (int i = 0; iEnum.MoveNext(); i++)
			{
				if ((i >= iStartItem) && (i < iStopItem))
					ar.Add(iEnum.Current);
			}
			return ar;
		}
	}
}
