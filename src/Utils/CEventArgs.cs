/*
 * Holds a command string and an untyped argument for passing between an event sender and its
 * handler.
 */
using System.Security.Principal;

namespace MelraLin.Utils
{
	public class CEventArgs
	{
		private string _command;
		private object _argument;

		public string command
		{
			set { _command = value; }
			get { return _command; }
		}

		public object argument
		{
			set { _argument = value; }
			get { return _argument; }
		}

		public CEventArgs()
		{
		}
	}
}
