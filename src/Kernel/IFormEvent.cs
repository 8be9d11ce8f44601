/*
 * Contract for objects that publish command events, carrying a command and an argument in
 * FormEventArgs.
 */
using System.Web;

namespace MelraLin.Kernel
{
	public interface IFormEvent
	{
		event FormEventHandler OnExecuteCommand;
		void RaiseFormEvent( object Command, object Argument );
	}

	public delegate void FormEventHandler(object sender, FormEventArgs e);

}
