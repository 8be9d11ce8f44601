/*
 * Callback shape that maps a parameter and a description to a string.
 */
namespace MelraLin.Kernel
{
	public delegate string GetStyle(string Param, string Desc);
}
