/*
 * Defines a delegate carrying CEventArgs and the contract for controls that raise it with a string
 * command and argument; inside MelraLin.Utils the name EventHandler means this delegate, not
 * System.EventHandler.
 */
using System;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace MelraLin.Utils
{
	public delegate void EventHandler(object sender, CEventArgs e);

	public interface IEvent
	{
		event EventHandler OnEvent;
		void RaiseEvent( string command, object argument );
	}
}
