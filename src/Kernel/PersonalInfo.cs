namespace MelraLin.Kernel
{
    /// <summary>personal information of the User object</summary>
    public class PersonalInfo
    {
        #region "Member"
        /// <summary>
        /// This is plain data; every field stays null until it is assigned.
        /// </summary>
        protected string _FirstName;
        protected string _LastName;
        protected string _Email;
        protected string _SMTPServer;
        protected string _IMAPServer;
        protected string _Login;
        /// <summary>
        /// The password is held as a plain string on an object that User.Current keeps in session
        /// state.
        /// </summary>
        protected string _Password;
        #endregion
        #region "Properties"
        // <summary>
        // User FirstName
        public string FirstName
        {
            get { return _FirstName; }
            set { _FirstName = value; }
        }
        // <summary>
        // User lastname
        public string LastName
        {
            get { return _LastName; }
            set { _LastName = value; }
        }
        // <summary>
        // User Email
        public string Email
        {
            get { return _Email; }
            set { _Email = value; }
        }
        // <summary>
        // Company SMTP for outgoing mail
        public string SMTPServer
        {
            get { return _SMTPServer; }
            set { _SMTPServer = value; }
        }
        // <summary>
        // Company IMAP for incoming mail
        public string IMAPServer
        {
            get { return _IMAPServer; }
            set { _IMAPServer = value; }
        }
        
        // <summary>
        // User Login
        public string Login
        {
            get { return _Login; }
            set { _Login = value; }
        }
        // <summary>
        // User Password
        public string Password
        {
            get { return _Password; }
            set { _Password = value; }
        }
        #endregion
    }
}
