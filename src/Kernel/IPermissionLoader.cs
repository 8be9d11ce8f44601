/*
 * Contract for taking in PermissionItem objects one at a time through Load, plus separate Open and
 * Close calls.
 */
using MelraLin;
using MelraLin.Utils;
using MelraLin.Kernel;

namespace MelraLin.Kernel
{
	public interface IPermissionLoader
	{
		void Open();
		void Load( PermissionItem Item );
		void Close();
	}
}
