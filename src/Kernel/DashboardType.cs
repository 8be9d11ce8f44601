/*
 * Declares three dashboard kinds, General, System and Hidden, as a plain enum.
 */
namespace MelraLin.Kernel
{
	public enum DashboardType { General, System, Hidden }
}
