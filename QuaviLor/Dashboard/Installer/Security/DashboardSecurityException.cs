/*
 * Records the assembly involved in a security failure alongside the message, exposed through
 * InvokingAssembly. The second constructor also keeps an inner exception.
 */
using System;
using System.Reflection;

namespace QuaviLor.Dashboard.Installer.Security
{
	/// <summary>
	/// Summary description for DashboardSecurityException.
	/// </summary>
	public class DashboardSecurityException:ApplicationException
	{
		/// <summary>
		/// Set only by the constructors, so it stays as given, including null.
		/// </summary>
		private Assembly asmInvoking;
        public Assembly InvokingAssembly
        {
            get { return asmInvoking; }
        }
		
		public DashboardSecurityException(string Message, Assembly InvokingModule):base(Message)
		{
			asmInvoking = InvokingModule;
		}
		public DashboardSecurityException(string Message, Exception innerException, Assembly InvokingModule):base(Message, innerException)
		{
			asmInvoking = InvokingModule;
		}


	}
}
