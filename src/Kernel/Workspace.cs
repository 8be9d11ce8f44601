using System.Web;

namespace MelraLin.Kernel
{
  public class Workspace
  {
	/// <summary>
	/// One session slot per type name, so every caller in the same session shares one Workspace
	/// instance.
	/// </summary>
	private static string Key = typeof(Workspace).FullName;
	public static Workspace Current{
		get{
			// Needs a live HttpContext with session state enabled; outside a request
			// HttpContext.Current is null and this throws.
			Workspace current = (Workspace) HttpContext.Current.Session[Key];
			
			// A missing or expired session entry is replaced by a fresh, empty Workspace, so
			// earlier attributes and language data are lost silently.
			if(current == null) {
				HttpContext.Current.Trace.Warn("[Workspace]", "Reloading Workspace Content");
				current = new Workspace();
				HttpContext.Current.Session[Key] = current;
			}
		
			return current;
		}
	}
	
	/// <summary>
	/// Caption and Hint resource set
	/// </summary>
	protected LanguageSet _LanguageSet = new LanguageSet();
	/// <summary>
	/// Caption and Hint resource set
	/// </summary>
	public LanguageSet LanguageSet
	{
		get { return this._LanguageSet; }
		set { this._LanguageSet = value; }
	}

	/// <summary>
	/// Internal ID for work space or zone
	/// </summary>
	protected int _ID = 0;
	/// <summary>
	/// Internal ID for work space or zone
	/// </summary>
	public int ID
	{
		get { return this._ID; }
		set { this._ID = value; }
	}

	/// <summary>
	/// Connection infornation
	/// </summary>
	protected Utils.ConnectionInfo _Connection = new Utils.ConnectionInfo();
	/// <summary>
	/// Connection infornation
	/// </summary>
	public Utils.ConnectionInfo Connection
	{
		get { return this._Connection; }
		set { this._Connection = value; }
	}

	/// <summary>
	/// Workspace attributes and zone attributes
	/// </summary>
	/// <remarks>They considered as form variables</remarks>
	protected System.Collections.Hashtable _Attributes = new System.Collections.Hashtable ();
	/// <summary>
	/// Workspace attributes and zone attributes
	/// </summary>
	/// <remarks>They considered as form variables</remarks>
	public System.Collections.Hashtable Attributes
	{
		get { return this._Attributes; }
		set { this._Attributes = value; }
	}
  }
}
