namespace MelraLin.Kernel
{
	/// <summary>
	/// A numbered zone of a dashboard holding its web parts; ordering of the parts is done with
	/// WebPartComparer.
	/// </summary>
	public class Zone
	{
		public Zone(int Number, Dashboard Dashboard){
			_Number = Number;
			_Dashboard = Dashboard;
		}
		
		
		/// <summary>
		/// Zone Number
		/// </summary>
		protected int _Number = 0;
		/// <summary>
		/// Zone Number
		/// </summary>
		public int Number
		{
			get { return this._Number; }
			set { this._Number = value; }
		}
		/// <summary>
		/// Dashboard contains this zone
		/// </summary>
		protected Dashboard _Dashboard = null;
		/// <summary>
		/// Dashboard contains this zone
		/// </summary>
		public Dashboard Dashboard
		{
			get { return this._Dashboard;}
			set { this._Dashboard = value;}
		}

		/// <summary>
		/// WebParts placed in this zone
		/// </summary>
		protected System.Collections.ArrayList _WebParts = new System.Collections.ArrayList ();
		/// <summary>
		/// WebParts placed in this zone
		/// </summary>
		public System.Collections.ArrayList WebParts
		{
			get { return this._WebParts; }
			set { this._WebParts = value; }
		}
	}
}
