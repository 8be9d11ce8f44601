/*
 * Base class for the user controls that render a part's content inside a WebPartContainer. The
 * container loads the control from WebPart.ControlUrl and sets its WebPart, Permission, Title,
 * ShowTitle and container link. It also subscribes the dashboard loader to OnWebPartEvent. A
 * derived control fills StatusMessage and ErrorMessage, which the container copies to its labels
 * during this control's pre-render. PartStorage and Translation are created lazily from the
 * WebPart the first time they are read.
 */
using System;
using System.Collections;
using System.Web.UI;

namespace MelraLin.Kernel
{
    /// <summary>
    /// WebPart object (or Portlet) witch get included in WebPartContainer that will be included in Dashboard object
    /// the WebPartControl could be implemented as Control or Pages
    /// </summary>
    public class WebPartControl : System.Web.UI.UserControl, IWebPartEvent, IFormEvent
    {
        #region "Members"        
        protected string _Title;
        protected bool _IsMinimized;
        /// <summary>
        /// Messages start empty rather than null, because the container decides whether to show
        /// each message row by comparing it with the empty string. The container's HandleError
        /// appends error text here, separated by "&lt;br/&gt;".
        /// </summary>
        protected string _StatusMessage="";
        protected string _ErrorMessage = "";
        protected bool _ShowTitle;
        protected PermissionItem _Permission;
        protected string _ClientOrganizeScript;
        /// <summary>
        /// A placeholder part keeps WebPart non-null until the container assigns the real one,
        /// since PartStorage and Translation read from it.
        /// </summary>
        protected WebPart _WebPart = new WebPart();
        protected WebPartContainer _WebPartContainer;
        /// <summary>
        /// The container shows its edit button only when this is true, the permission allows Update
        /// and the part allows organizing. A derived control that overrides Organize sets it.
        /// </summary>
        private bool _IsOrganizeOverrided = false;
        protected Hashtable _Parameters = new Hashtable();
        protected PartStorage _PartStorage;
        protected Translation _Translation;

        #endregion
        #region "Proprties"
        /// <summary>
        /// WebPart Title
        /// </summary>
        public string Title
        {
            get { return _Title; }
            set { _Title = value; }
        }
        /// <summary>
        /// Get/Set the State (Minimized, Maximized) of WebPart
        /// </summary>
        public bool IsMinimized
        {
            get { return _IsMinimized; }
            set { _IsMinimized = value; }
        }
        /// <summary>
        /// StatusMessage
        /// </summary>
        public string StatusMessage
        {
            get { return _StatusMessage; }
            set { _StatusMessage = value; }
        }
        /// <summary>
        /// ErrorMessage
        /// </summary>
        public string ErrorMessage
        {
            get { return _ErrorMessage; }
            set { _ErrorMessage = value; }
        }
        /// <summary>
        /// ShowTitle
        /// </summary>
        public bool ShowTitle
        {
            get { return _ShowTitle; }
            set { _ShowTitle = value; }
        }
        /// <summary>
        /// Permission
        /// </summary>
        public PermissionItem Permission
        {
            get { return _Permission; }
            set { _Permission = value; }
        }
        /// <summary>
        /// ClientOrganizeScript
        /// </summary>
        public string ClientOrganizeScript
        {
            get { return _ClientOrganizeScript; }
            set { _ClientOrganizeScript = value; }
        }
        /// <summary>
        /// WebPart
        /// </summary>
        public WebPart WebPart
        {
            get { return _WebPart; }
            set { _WebPart = value; }
        }

        /// <summary>
        /// WebPartContainer
        /// </summary>
        public WebPartContainer WebPartContainer
        {
            get { return _WebPartContainer; }
            set { _WebPartContainer = value; }
        }

        /// <summary>
        /// IsOrganizeOverrided
        /// </summary>
        public bool IsOrganizeOverrided
        {
            get { return _IsOrganizeOverrided; }
            set { _IsOrganizeOverrided = value; }
        }
        /// <summary>
        /// Parameters
        /// </summary>
        public Hashtable Parameters
        {
            get { return _Parameters; }
            set { _Parameters = value; }
        }
        /// <summary>
        /// PartStorage
        /// </summary>
        public PartStorage PartStorage
        {
            get
            {
                try
                {
                    // The store is created once from the current WebPart. If its constructor
                    // throws, the error is swallowed, null is returned, and the next read tries
                    // again. Assigning a different WebPart later does not replace a store that was
                    // already created.
                    if(_PartStorage == null && WebPart != null) _PartStorage = new PartStorage(WebPart);
                }catch{}
                return _PartStorage;
            }
            set { _PartStorage = value; }
        }
        public Translation Translation
        {
            get
            {
                try
                {
                    // Built from the part name, the current thread's UI culture and the request's
                    // translation folder. A failure leaves the field null, so this getter can
                    // return null and will retry on the next read. An empty name makes every
                    // lookup return its default value.
                    if (_Translation == null)  _Translation = new Translation(_WebPart .Name);                  
                }
                catch {}
                return _Translation;
            }
        }
        #endregion

        /// <summary>
        /// Exposes the protected ViewState so code outside the control can read or write state that
        /// survives postbacks.
        /// </summary>
        public System.Web.UI.StateBag ControlViewState
        {
            get { return this.ViewState; }
        }
        #region "Event Handlers"
        public event WebPartEventHandler OnWebPartEvent;
        /// <summary>
        /// Does nothing when no handler is attached. The container attaches the dashboard loader's
        /// OnWebPartCommand, so the target type, target, command and argument reach that loader
        /// with this control as the sender.
        /// </summary>
        public void RaiseWebPartEvent(TargetType TargetType, string Target, string Command, object Argument)
        {
            if (OnWebPartEvent != null)
            {
                WebPartEventArgs e = new WebPartEventArgs();
                e.TargetType = TargetType;
                e.Target = Target;
                e.Command = Command;
                e.Argument = Argument;
                OnWebPartEvent(this, e);
            }            
        }
        public event FormEventHandler OnExecuteCommand;
        /// <summary>
        /// Follows the same pattern for form commands: with no OnExecuteCommand subscriber, the
        /// call has no effect.
        /// </summary>
        public void RaiseFormEvent(object Command, object Argument)
        {
            if (OnExecuteCommand != null)
            {
                FormEventArgs e = new FormEventArgs();
                e.Command = Command;
                e.Argument = Argument;
                OnExecuteCommand(this, e);
            }
        }
        #endregion

        #region "Virtual methodes"
        /// <summary>
        /// Organize control derifer code with controls that could be organized by drag and drop
        /// </summary>
        public virtual void Organize()
        {

        }
        public virtual void HandleWebPartEvent(string Command, object Argument)
        {

        }
        #endregion
        #region "Event Handelers"
        protected override void OnPreRender(EventArgs e)
		{
            // ASP.NET runs a parent's pre-render before its children's, so the container's
            // MakeLastChanges has already run here. Messages set in earlier stages then reach its
            // labels. The check skips controls that no container has claimed.
            if (_WebPartContainer != null) _WebPartContainer.RedrawMessages();
			base.OnPreRender(e);
		}
        #endregion
    }
    #region "Events delgations"
    /// <summary>
    /// WebPartEvent Argument
    /// </summary>
    public class WebPartEventArgs
    {
        /// <summary>
        /// Unlike FormEventArgs, this class does not derive from EventArgs. It carries exactly the
        /// four values RaiseWebPartEvent receives.
        /// </summary>
        private TargetType _TargetType;
        private string _Target;
        private string _Command;
        private object _Argument;

        public TargetType TargetType
        {
            get { return _TargetType; }
            set { _TargetType = value; }
        }
        public string Target
        {
            get { return _Target; }
            set { _Target = value; }
        }
        public string Command
        {
            get { return _Command; }
            set { _Command = value; }
        }
        public object Argument
        {
            get { return _Argument; }
            set { _Argument = value; }
        }
    }
    /// <summary>
    /// WebPart Event Argument (dirrecly raise from Cotnrol or precessed by WebPart container)
    /// </summary>
    public class FormEventArgs : EventArgs
    {
        private object _Command;
        private object _Argument;

        public object Command
        {
            get { return _Command; }
            set { _Command = value; }
        }
        public object Argument
        {
            get { return _Argument; }
            set { _Argument = value; }
        }
    }
    #endregion

}
