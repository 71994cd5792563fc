namespace QuaviLor.Dashboard
{
	/// <summary>
	/// Holds the details of one component that failed to load, so the failure can be reported after
	/// the fact. Every field is a plain string or number set by the caller; nothing here validates
	/// or fills them.
	/// </summary>
	public class ComponentCreateError
	{
		private int nComponentNumber;
		private string strComponentName;
		private string strErrorMessage;
		private string strInnerException;
		private string strComponentClass;
		private string strErrorCause;

		/// <summary>
		/// The name of this component
		/// </summary>
		public string ComponentName
		{
			get { return(strComponentName); }
			set { strComponentName = value; }
		}

		/// <summary>
		/// The error message given
		/// </summary>
		public string ErrorMessage
		{
			get { return(strErrorMessage); }
			set { strErrorMessage = value; }
		}

		/// <summary>
		/// Any exception when creating this feature/widget
		/// </summary>
		public string InnerException
		{
			get { return(strInnerException); }
			set { strInnerException = value; }
		}

		/// <summary>
		/// Get or set the component's class name
		/// </summary>
		public string ComponentClass
		{
			get { return(strComponentClass); }
			set { strComponentClass = value; }
		}

		/// <summary>
		/// Get or set the component number
		/// </summary>
		public int ComponentNumber
		{
			get { return(nComponentNumber); }
			set { nComponentNumber = value; }
		}

		/// <summary>
		/// Get or set the error cause
		/// </summary>
		public string ErrorCause
		{
			get { return(strErrorCause); }
			set { strErrorCause = value; }
		}
	}
}
