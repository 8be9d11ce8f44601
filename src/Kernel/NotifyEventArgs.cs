/*
 * Carries to NotifyEvent handlers whether a notification means success or failure, along with its
 * message text.
 */
using System;

namespace MelraLin.Kernel {
	using System;

	public class NotifyEventArgs : EventArgs {
        protected NotifyEventType _Type;
        protected string _Message;

		public NotifyEventType Type {
			get {return _Type;}
			set {_Type = value;}
		}

		public string Message {
			get {return _Message;}
			set {_Message = value;}
		}

		public NotifyEventArgs(NotifyEventType Type, string Message) {
			_Type = Type;
			_Message = Message;
		}
	}
}
