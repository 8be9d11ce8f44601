/*
 * Shared string constants: "1" and "0" flag values for the standalone and hyperlink settings, and
 * relative paths to the plus and minus images.
 */
namespace MelraLin.Kernel
{
	/// <summary>
	/// Summary description for PortalConst.
	/// </summary>
	public class PortalConst
	{
		public const string Standalone_On = "1";
		public const string Standalone_Off = "0";
		public const string HyperLink_On = "1";
		public const string HyperLink_Off = "0";

		/// <summary>
		/// Paths are relative, with no leading slash.
		/// </summary>
		public const string strImage_Minus = "Images/Kernel/minus.gif";
		public const string strImage_Plus = "Images/Kernel/plus.gif";
	}
}
