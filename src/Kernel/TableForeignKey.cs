using System.Data;

namespace MelraLin.Kernel
{
    /// <summary>
    /// FK from Master table
    /// </summary>
    public class TableForeignKey
    {
        /// <summary>
        /// Foreign Key name
        /// </summary>
        public string FKName;
        /// <summary>
        /// Primary key name
        /// </summary>
        public string PKName;
        /// <summary>
        /// PK table (ex: Authors)
        /// </summary>
        public string PKTable;
        /// <summary>
        /// PK type (ex: varchar(100), int, ...)
        /// </summary>
        public System.Data.SqlDbType PKFieldType;
        /// <summary>
        /// FieldForDBGrid is input name name then 
        /// will retreive the visible name by joining with PK Table
        /// </summary>
        public string FieldForDBGrid;
        /// <summary>
        /// TypeOfFieldForDBGrid
        /// </summary>
        public string TypeOfFieldForDBGrid;

        /// <summary>
        /// Initilize New Foreign Key Data
        /// </summary>
        public TableForeignKey()
        {
        }
        /// <summary>
        /// Write as string the FK details
        /// </summary>
        /// <returns>Return the FK deatils as string</returns>
        public string toString()
        {
            // Lowercase "toString" does not override Object.ToString, so string formatting and the
            // debugger do not use this text. Null fields print as empty, as in "--->" followed by
            // " in table ".
            return FKName + "--->" + PKName + " in table " + PKTable;
        }
    }
}
