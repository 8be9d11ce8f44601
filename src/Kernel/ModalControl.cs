/*
 * A user control base that lets a modal form notify its host through three events and collect
 * success and fail messages as text. The Raise methods call a handler only when one is attached.
 * AccumulateMessage and the Clear methods change the message text without raising anything.
 */
namespace MelraLin.Kernel {
	using System;
	using System.Web;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;

	public class ModalControl : System.Web.UI.UserControl, IFormEvent	{
		protected	string	_Title;
		protected	string	_Description;

		public	string	Title {
			get	{	return _Title;	}
			set	{	_Title = value; }
		}
		
		public	string	Description {
			get	{	return _Description;	}
			set	{	_Description = value; }
		}

		public	string	SuccessMessage {
			get	{	return _SuccessMessage;	}
			set	{	_SuccessMessage = value; }
		}

		public	string	FailMessage {
			get	{	return _FailMessage;	}
			set	{	_FailMessage = value; }
		}

		public event FormEventHandler OnExecuteCommand;

		public void RaiseFormEvent(object Command, object Argument) {
			if (OnExecuteCommand != null) {
				FormEventArgs e = new FormEventArgs();
				e.Command = Command;
				e.Argument = Argument;
				OnExecuteCommand(this, e);
			}
		}
       
		public event NotifyEvent OnFail;

		/// <summary>
		/// When nothing is subscribed, no event fires and the message is dropped.
		/// </summary>
		public void RaiseFail(string Message) {
			if (OnFail != null) {
				NotifyEventArgs e = new NotifyEventArgs(NotifyEventType.Fail, Message);
				OnFail(this, e);
			}
		}

		public event NotifyEvent OnSuccess;

		public void RaiseSuccess(string Message) {
			if (OnSuccess != null) {
				NotifyEventArgs e = new NotifyEventArgs(NotifyEventType.Success, Message);
				OnSuccess(this, e);
			}
		}

		/// <summary>
		/// Starts empty so the first accumulated message gets no leading break.
		/// </summary>
		protected string _SuccessMessage = "";
		
		protected string _FailMessage = "";
		
		public void ClearSuccess() {
			_SuccessMessage = "";
		}

		public void ClearFail() {
			_FailMessage = "";
		}

		/// <summary>
		/// With IfAccumulate a message is appended after a &lt;br/&gt; break, e.g. A then B gives
		/// A&lt;br/&gt;B; otherwise it replaces the text. Other types are ignored.
		/// </summary>
		public void AccumulateMessage(NotifyEventType Type, string Message, bool IfAccumulate) {
			switch (Type) {
				case NotifyEventType.Success :
					if (IfAccumulate) {
						if (_SuccessMessage != "") _SuccessMessage += "<br/>";
						_SuccessMessage += Message;
					} else _SuccessMessage = Message;
					break;
				case NotifyEventType.Fail :
					if (IfAccumulate) {
						if (_FailMessage != "") _FailMessage += "<br/>";
						_FailMessage += Message;
					} else _FailMessage = Message;
					break;
			}
		}
	}
}
