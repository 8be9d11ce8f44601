/*
 * Success-or-fail outcome kinds and the handler shape for notifications carrying NotifyEventArgs.
 */
namespace MelraLin.Kernel
{
	public enum NotifyEventType { Success, Fail }

	public delegate void NotifyEvent(object sender, NotifyEventArgs e);
}
