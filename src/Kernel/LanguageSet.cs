/*
 * Holds the portal's languages in an ArrayList, together with a default language and a loaded flag
 * that callers set. Language is a plain property holder for each entry.
 */
using System;
using System.Collections;
using System.Data.SqlClient;
using System.Globalization;

namespace MelraLin.Kernel {
	/// <summary>
	/// Contains a list of languages for this portal
	/// </summary>
	public class LanguageSet {
		protected bool _IsLoaded;

		protected ArrayList _Languages;

		protected Language _Default;

		public bool IsLoaded {
			get {return _IsLoaded;}
			set {_IsLoaded = value;}
		}

		public ArrayList Languages {
			get {return _Languages;}
			set {_Languages = value;}
		}

		public bool IsDriven {
			// Reads the portal-wide setting from Portal.Current on every access.
			get {return Portal.Current.IsLanguageDriven;}
		}

		public Language Default {
			get {return _Default;}
			set {_Default = value;}
		}
		
		/// <summary>
		/// Linear search by culture identifier; the first match is returned, or null when none
		/// matches or the list is empty.
		/// </summary>
		public Language Find(int Identifier) {
			Language lResult = null;
			foreach(Language lLanguage in _Languages) {
				if (lLanguage.Identifier == Identifier) {
					lResult = lLanguage;
					break;
				}
			}
			return lResult;
		}

		public static string GetSystemPrefix(int Identifier) {
			// The identifier is taken as a culture identifier, e.g. 1033 gives EN; an unknown one
			// makes CultureInfo throw.
			CultureInfo lInfo = new CultureInfo(Identifier);
			return lInfo.TwoLetterISOLanguageName.ToUpper();
		}

		public LanguageSet() {
			_Languages = new ArrayList();
			_IsLoaded = false;
		}
	}

	/// <summary>
	/// Represents a single language which the portal is enabled to serve
	/// </summary>
	public class Language : ILanguage {
		protected int _ID;
		protected string _Name;

		protected int _Identifier;
		protected string _Prefix;
		protected string _SystemPrefix;
		
		public int ID {
			get {return _ID;}
			set {_ID = value;}
		}

		public string Name {
			get {return _Name;}
			set {_Name = value;}
		}

		public int Identifier {
			get {return _Identifier;}
			set {_Identifier = value;}
		}

		public string Prefix {
			get {return _Prefix;}
			set {_Prefix = value;}
		}

		public string SystemPrefix {
			get {return _SystemPrefix;}
			set {_SystemPrefix = value;}
		}

		public Language() {}

		public override string ToString() {
			// Formats every field on one line, in the order ID, Identifier, Name, Prefix,
			// SystemPrefix.
			return string.Format("ID={0}; Identifier={1}; Name={2}; Prefix={3}; SystemPrefix={4};", _ID, _Identifier, _Name, _Prefix, _SystemPrefix);
		}
	}
}
