/*
 * Contract for a language record with a numeric ID and identifier, a name and a prefix, all
 * read-write.
 */
using MelraLin;
using MelraLin.Utils;
using MelraLin.Kernel;

namespace MelraLin.Kernel
{
	public interface ILanguage
	{		
		int ID
		{
			get;set;
		}
		string Name
		{
			get;set;
		}
		int Identifier
		{
			get;set;
		}
		string Prefix
		{
			get;set;
		}
	}
}
