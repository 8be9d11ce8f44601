/*
 * Declares the handler shape for cell events plus two enums: the layout modes Default, Preview and
 * Allocation, and the cell kinds Zone, Container and Vacuum.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using MelraLin.Kernel;

namespace MelraLin.Layout.Container
{
	/// <summary>
	/// Summary description for CellEventArgs.
	/// </summary>
	public delegate void CellEventDelegate( object sender, CellEventArgs e );

	public enum LayoutMode { Default, Preview, Allocation }

	public enum CellTypeEnum { Zone, Container, Vacuum }
}
