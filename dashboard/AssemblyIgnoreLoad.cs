/*
 * Carries four values about an assembly (an exception name, a message, a DLL name and an
 * uninstalled flag), which the constructor sets once and which are exposed only through read-only
 * properties.
 */
namespace QuaviLor.Dashboard
{
   public class AssemblyIgnoreLoad {

      private bool bUninstalled = false;
      private string strException = "";
      private string strMessage   = "";
      private string strDll       = "";

      public AssemblyIgnoreLoad(string Exc, string Msg, string DLL, bool Uninstalled)
      {
         strException = Exc;
         strMessage   = Msg;
         strDll       = DLL;
         bUninstalled = Uninstalled;
      }

      public string ExceptionName {
         get {return strException;}
      }

      public string Message {
         get {return strMessage;} 
      }

      public string DllName {
         get {return strDll;}
      }

      public bool UnInstalled {
         get { return bUninstalled; }
      }

      /// <summary>
      /// Shows just the DLL name when the object is turned into text, such as in a list display.
      /// </summary>
      public override string ToString() { return strDll; }
   }
}
