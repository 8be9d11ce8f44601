/*
 * Base for layout parts; the second constructor stores the LayoutContainer they belong to.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace MelraLin.Layout.Container
{
	public class Item
	{
		protected LayoutContainer _Container;

		public Item()
		{
		}

		public Item(LayoutContainer Container)
		{
			_Container = Container;
		}
	}
}
