/*
 * Builds a DataView RowFilter expression one condition at a time and applies it. Each AddFilter
 * call finds the column by index or name, doubles single quotes, and appends a condition whose
 * form depends on the column's type, joined to earlier conditions by OR unless AND is given.
 * Conditions are joined left to right without parentheses, so the filter syntax's own precedence
 * decides mixed AND/OR. Apply writes the text to the view and to the trace.
 */
using System;
using System.Web;
using System.Data;
using System.Globalization;

namespace MelraLin.Utils
{
	public class DataGridFilter
	{
		protected StringMode _StringMode = StringMode.Like;
		/// <summary>
		/// Taken from the view on the first AddFilter and kept afterwards, so the DataView must be
		/// set before any filter is added.
		/// </summary>
		protected DataTable dt;
		protected DataView  _dv;
		protected string    strRowFilter = "";

		public StringMode StringMode
		{
			get { return _StringMode; }
			set { _StringMode = value; }
		}

		#region public string RowFilter
		public string RowFilter
		{
			get { return (strRowFilter); }
			set { strRowFilter = value;}
		}
		#endregion

		#region public DataView DataView
		public DataView DataView
		{
			get { return (_dv); }
			set { _dv = value; }
		}
		#endregion

		public enum Operation {AND, OR};

		#region public DataGridFilter()
		/// <summary>
		/// Конструктор класса
		/// </summary>
		public DataGridFilter()
		{
		}
		public DataGridFilter(DataView dv)
		{
			_dv = dv;
		}
		#endregion

		public void AddFilter(int Index, object _Value)
		{
			PrivateAddFilter(Index, _Value, Operation.OR);
		}
		public void AddFilter(int Index, object _Value, Operation operation)
		{
			PrivateAddFilter(Index, _Value, operation);
		}
		
		/// <summary>
		/// Quotes are doubled for the filter syntax. Each call adds its condition to the expression,
		/// joined by the operation.
		/// </summary>
		private void PrivateAddFilter(int Index, object _Value, Operation operation)
		{
			// Concatenating with "" turns a null value into an empty string.
			string Value = "" + _Value;
            Value = Value.Replace("'", "''");
			if (dt == null) dt = _dv.Table;
			DataColumn  c = dt.Columns[Index];

			SetValueForDataColumn(c, Value, operation);
		}

		public void AddFilter(string Name, object _Value, Operation operation)
		{
			PrivateAddFilter(Name, _Value, operation);
		}
		
		public void AddFilter(string Name, object _Value)
		{
			PrivateAddFilter(Name, _Value, Operation.OR);
		}
		
		private void PrivateAddFilter(string Name, object _Value, Operation operation)
		{
			string Value = "" + _Value;
			Value = Value.Replace("'", "''");
			if (dt == null) dt = _dv.Table;
			DataColumn  c = dt.Columns[Name];

			SetValueForDataColumn(c, Value, operation);
		}

		private void AppendOperation(DataGridFilter.Operation operation)
		{
			// No connector is added before the first condition. Adding A and then B with AND gives
			// "[A] = 1 AND [B] LIKE '*x*'".
			if (strRowFilter != "")
			{
				switch (operation)
				{
					case Operation.OR:
						strRowFilter += " OR ";
						break;
					case Operation.AND:
						strRowFilter += " AND ";
						break;
				}
			}
		}
		
		private void SetValueForDataColumn(DataColumn Column, string Value, DataGridFilter.Operation operation)
		{
			int    iValue;
			double dValue;
			
			// The connector is appended only after parsing succeeds, so a value that does not
			// parse is dropped without leaving a dangling AND/OR.
			if (Column.DataType == typeof(int))
			{
				try
				{
					iValue = int.Parse(Value);
					AppendOperation(operation);
					this.strRowFilter = this.strRowFilter + "[" + Column.ColumnName + "] = " + iValue;
				}
				catch{}
			}

			if (Column.DataType == typeof(string))
			{
				// Value a*b gives [Name] LIKE '*a[*]b*' in Like mode and [Name] = 'a*b' in Equals
				// mode.
				switch (_StringMode)
				{
					case StringMode.Like:
						AppendOperation(operation);
						// Like mode matches the value anywhere within the column text; wildcards in
						// the value are taken literally.
						this.strRowFilter = this.strRowFilter + "[" + Column.ColumnName + "] LIKE '*" + Value.Replace("*", "[*]").Replace("%", "[%]") + "*'";
						break;
					case StringMode.Equals:
						AppendOperation(operation);
						this.strRowFilter = this.strRowFilter + "[" + Column.ColumnName + "] = '" + Value + "'";
						break;
				}
			}

			// Parsed in the current culture and written in invariant form: where comma is the
			// decimal mark, "1,5" becomes "= 1.5". Column types other than int, string and double
			// add nothing.
			if (Column.DataType == typeof(double))
			{
				try
				{
					dValue = double.Parse(Value);
					AppendOperation(operation);
					this.strRowFilter = this.strRowFilter + "[" + Column.ColumnName + "] = " + dValue.ToString(CultureInfo.InvariantCulture);
				}
				catch{}
			}
		}
		
		public DataView Apply()
		{
			// Needs an active HttpContext for the trace call.
			HttpContext.Current.Trace.Warn(strRowFilter);
			_dv.RowFilter = strRowFilter;
			return _dv;
		}
	}
}
