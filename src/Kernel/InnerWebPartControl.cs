using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace MelraLin.Kernel
{
    /// <summary>
    /// This class is base for all inner controls of WebPartControl.
    /// Allows to use properties of parent WebPartControl with no recursion in your main file.
    /// </summary>
    public class InnerWebPartControl : System.Web.UI.UserControl, IFormEvent
	{
		protected WebPartControl _ParentWebPartControl = null;
		protected WebPart		 _ParentWebPart = new WebPart();
		public WebPartControl ParentWebPartControl
		{
			get
			{
				// The lookup result is cached, but a null result is not, so the search repeats on
				// the next access.
				if (_ParentWebPartControl==null) _ParentWebPartControl = GetParent(this);
				return _ParentWebPartControl;
			}
		}

		public WebPart ParentWebPart
		{
			get
			{
				// Outside any WebPartControl, a standalone WebPart is returned.
				if (ParentWebPartControl==null) return _ParentWebPart;
				return ParentWebPartControl.WebPart;
			}
		}

		///////////////////////////////////////////////////////////////////////
		//	Description	: Control searching method
		///////////////////////////////////////////////////////////////////////
		protected static WebPartControl GetParent(System.Web.UI.Control Control)
		{
			// This walks up the Parent chain and yields null once it passes the root without
			// finding a WebPartControl.
			if (Control == null) return null;
			System.Web.UI.Control pControl = Control.Parent;

			if (!(pControl is WebPartControl)) 
			{
				return GetParent(pControl);
			}
			return (WebPartControl)pControl;
		}

		///////////////////////////////////////////////////////////////////////
		//	Description	: Form Events Handling
		///////////////////////////////////////////////////////////////////////

		public void RaiseFormEvent(object Command, object Argument) {
			// With no handler attached, nothing happens.
			if (OnExecuteCommand != null) {
				FormEventArgs e = new FormEventArgs();
				e.Command = Command;
				e.Argument = Argument;
				OnExecuteCommand(this, e);
			}
		}

		public event FormEventHandler OnExecuteCommand;
    }
}
