/*
 * Three user kinds, anonymous, administrator and member, as a plain enum.
 */
namespace MelraLin.Kernel
{
	public enum UserType { Anonymous, Administrator, Member }
}
