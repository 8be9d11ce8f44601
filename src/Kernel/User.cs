using System;
using System.Data.SqlClient;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Collections;

namespace MelraLin.Kernel
{
    /// <summary>
    /// User object represent Portal User (user type can be Admin, Internal User, Member, Supplier)
    /// </summary>
    public class User
    {
        #region "Members"
        protected int _ID;
        protected bool _IsLoaded;
        protected UserType _Type;
        protected PersonalInfo _PersonalInfo;
        protected Language _Language;
        protected string _DashboardID;
        /// <summary>
        /// The attribute table is created at construction, so Attributes is never null unless a
        /// caller assigns null.
        /// </summary>
        protected Hashtable _Attributes=new Hashtable();
        protected bool _IsChildUser;
        
        #endregion
        #region "Properties"
        // <summary>
        // UserID
        public int ID
        {
            get { return _ID; }
            set { _ID = value; }
        }
        // <summary>
        // User is loaded or not
        public bool IsLoaded
        {
            get { return _IsLoaded; }
            set { _IsLoaded = value; }
        }
        // <summary>
        // UserType
        public UserType Type
        {
            get { return _Type; }
            set { _Type = value; }
        }
        // <summary>
        // PersonalInfo
        public PersonalInfo PersonalInfo
        {
            get { return _PersonalInfo; }
            set { _PersonalInfo = value; }
        }
        /// <summary>
        /// UserLanguage
        /// </summary>
        public Language Language
        {
            get { return _Language; }
            set { _Language = value; }
        }

        /// <summary>
        /// User Dashboard ID
        /// </summary>
        public string DashboardID
        {
            get { return _DashboardID; }
            set { _DashboardID = value; }
        }
        /// <summary>
        /// User attributes
        /// </summary>
        public Hashtable Attributes
        {
            get { return _Attributes; }
            set { _Attributes = value; }
        }
        public bool IsChildUser
        {
            get { return _IsChildUser; }
            set { _IsChildUser = value; }
        }
        #endregion
        #region "Constructor"
        /// <summary>
        /// Return current User instance object from current session (if curruent session is null then create new one)
        /// </summary>
        public static User Current
        {
            get
            {
                // The session key includes the workspace URL, so one browser session holds a
                // separate user for each workspace.
                string key = "MelraLin.Kernel.User_" + CUtil.GetWorkspaceUrl();
                User item = (User)System.Web.HttpContext.Current.Session[key];
                if (item == null)
                {
                    // A new user starts unloaded with an empty PersonalInfo, so callers must check
                    // IsLoaded before trusting the ID or type.
                    item = new User();
                    System.Web.HttpContext.Current.Session[key] = item;                   
                }
               return item; 
            }
        }
        // <summary>
        // Default New instance of user object
        public User()
        {
            // Instanciate personalInfo Object
            _PersonalInfo = new PersonalInfo();
            _IsLoaded = false;
        }
        #endregion
    }
}
