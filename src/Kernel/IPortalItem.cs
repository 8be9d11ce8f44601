/*
 * Contract for a portal item: string identifiers and a name, a read-only Title, a description, a
 * Hashtable of titles and a flag for inheritable permissions.
 */
using System.Collections;
using MelraLin;
using MelraLin.Utils;
using MelraLin.Kernel;

namespace MelraLin.Kernel
{
	public interface IPortalItem
	{
		string ItemName
		{ get; set; }

		string ID
		{ get; set; }

		string OID
		{ get; set; }

		string Name
		{ get; set; }

		string Title
		{ get; }

		string Description
		{ get; set; }

		Hashtable Titles
		{ get; set; }

		bool AllowInheritablePermissions
		{ get; set; }
	}
}
