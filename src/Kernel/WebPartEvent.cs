/*
 * Defines how a web part event names its target, by one of four TargetType kinds, and the contract
 * for publishing such events with a command and an argument.
 */
using MelraLin.Utils;
namespace MelraLin.Kernel
{
	/// <summary>
	/// Summary description for WebPartEvent.
	/// </summary>
	public enum TargetType { wpID, ID, wpName, dbName }

	public delegate void WebPartEventHandler(object sender, WebPartEventArgs e);

	public interface IWebPartEvent
	{
		event WebPartEventHandler OnWebPartEvent;
		void RaiseWebPartEvent(TargetType TargetType, string Target, string Command, object Argument);
	}
}
