/*
 * Holds one named value with display flags and converts it to and from a Param XML element. The
 * XML constructor reads the attributes and turns the inner text into a typed value with GetValue.
 * GetXmlNode writes the same attributes back, taking the type name from Type and the text from
 * ToString. Invariant-culture formats on both sides let float, double, bool and DateTime values
 * round-trip.
 */
using System;
using System.Xml;
using System.Globalization;

namespace MelraLin.Kernel {
	/* Parameter class instances are used to handle single parameters one by one through
	 * the WebPart instances. System::WebPart::Parameters - is the collection of such 
	 * Parameter instances.
	 */
	public class Parameter {
		#region Fields
		protected string _Name = "Undefined";
		protected string _Description = "";
		
		protected bool _IsHidden = false;
		protected bool _IsPassword = false;
		protected bool _IsVerified = false;
		protected string _Signature = "";

		// Value holder
		protected object _Value = "";
		#endregion

		#region Properties
		public string Name {get {return _Name;} set {_Name = value;}}
		public string Description {get {return _Description;} set {_Description = value;}}
		
		public bool IsHidden {get {return _IsHidden;} set {_IsHidden = value;}}
		public bool IsPassword {get {return _IsPassword;} set {_IsPassword = value;}}
		public bool IsVerified {get {return _IsVerified;} set {_IsVerified = value;}}
		public string Signature {get {return _Signature;} set {_Signature = value;}}

		/// <summary>
		/// Derived from the runtime type of Value, so a null Value throws here; types outside the
		/// six listed, e.g. a decimal, report String.
		/// </summary>
		public ParameterType Type {
			get {
				ParameterType ptResult;
				switch (_Value.GetType().Name) {
					case "String":
						ptResult = ParameterType.String;
						break;
					case "Int32":
						ptResult = ParameterType.Int32;
						break;
					case "Boolean":
						ptResult = ParameterType.Boolean;
						break;
					case "DateTime":
						ptResult = ParameterType.DateTime;
						break;
					case "Single":
						ptResult = ParameterType.Single;
						break;
					case "Double":
						ptResult = ParameterType.Double;
						break;
					default : ptResult = ParameterType.String; break;
				}
				return ptResult;
			}
		}

		public object Value {
			get {return _Value;}
			set {_Value = value;}
		}
		#endregion

		#region Constructors
		public Parameter() {}
		public Parameter(string Name, object Value) {
			_Name = Name;
			_Value = Value;
		}

		public Parameter(XmlNode xnNode) {
			_Name = CUtil.GetNodeAttribute(xnNode, "name");
			_Description = CUtil.GetNodeAttribute(xnNode, "description");
			// Each flag is true only for the exact text 1.
			_IsHidden = (CUtil.GetNodeAttribute(xnNode, "IsHidden") == "1"); 
			_IsPassword = (CUtil.GetNodeAttribute(xnNode, "IsPassword") == "1"); 
			_IsVerified = (CUtil.GetNodeAttribute(xnNode, "IsVerified") == "1"); 
			
			_Signature = CUtil.GetNodeAttribute(xnNode, "signature");

			string Type = CUtil.GetNodeAttribute(xnNode, "type");
			_Value = GetValue(Type, xnNode.InnerText);
		}
		#endregion

		#region Methods

		// Converts the text value to the given type, falling back to the
		// type's default value when the text can't be parsed
		private object GetValue(string Type, string Value) {
			switch (Type) {
				// Unparseable numbers become 0, e.g. int text 1.5 gives 0, and a bad date becomes
				// DateTime.MinValue; unknown type names keep the raw text as a string.
				case "int" : case "Int32" :
					try {
						return int.Parse(Value);
					} catch {
						return 0;
					}
				case "bool" : case "Boolean" :
					// Only 1, or true in any letter case, counts as true; anything else is false.
					return ((Value == "1") || (Value.ToLower() == "true"));
				case "float": case "Single":
					try {
						return float.Parse(Value, NumberFormatInfo.InvariantInfo);
					} catch {
						return (float)0;
					}
				case "double": case "Double":
					try {
						return double.Parse(Value, NumberFormatInfo.InvariantInfo);
					} catch  {
						return (double)0;
					}
				case "DateTime":
					try {
						return System.DateTime.Parse(Value, DateTimeFormatInfo.InvariantInfo);
					} catch {
						return DateTime.MinValue;
					}
				default :
					return Value;
			}
		}

		/// <summary>
		/// Mirrors GetValue: Boolean is written as 1 or 0, and numbers and dates use the invariant
		/// format, e.g. 2.5 stays 2.5 whatever the server culture.
		/// </summary>
		public override string ToString() {
			switch (_Value.GetType().Name) {
				case "Single":
					return ((float)_Value).ToString(NumberFormatInfo.InvariantInfo);
				case "Double":
					return ((double)_Value).ToString(NumberFormatInfo.InvariantInfo);
				case "Boolean":
					return (bool)_Value?"1":"0";
				case "DateTime":
					return ((DateTime)_Value).ToString(DateTimeFormatInfo.InvariantInfo);
				default :
					return _Value.ToString();
			}
		}
    
        /// <summary>
        /// InnerText escapes characters such as &lt;, so they come back unchanged when the
        /// constructor reads InnerText.
        /// </summary>
        private void SetValue(XmlNode xnNode)  {
            string Text = this.ToString();

            // Empty Element
            if (Text == "") xnNode.InnerXml = "";
            // Normal Text
            else xnNode.InnerText = Text;
        }

		// Serializes parameter to Xml
		public XmlNode GetXmlNode(XmlDocument xdDocument) {
			XmlNode xnNode = xdDocument.CreateElement("Param");

            CUtil.SetNodeAttribute(xnNode, "name", _Name);
            // Type.ToString gives names such as Int32 or Boolean, which GetValue accepts on load.
            CUtil.SetNodeAttribute(xnNode, "type", Type.ToString());
            
            // False flags and an empty signature or description are left out rather than written
            // as 0 or as empty text.
            if (_IsHidden) CUtil.SetNodeAttribute(xnNode, "IsHidden", "1");
            if (_IsPassword) CUtil.SetNodeAttribute(xnNode, "IsPassword", "1");
            if (_IsVerified) CUtil.SetNodeAttribute(xnNode, "IsVerified", "1");

            if (_Signature != "") CUtil.SetNodeAttribute(xnNode, "signature", _Signature);
            if (_Description != "") CUtil.SetNodeAttribute(xnNode, "description", _Description);

            SetValue(xnNode);
            
            return xnNode;
		}
		#endregion
	}
}
