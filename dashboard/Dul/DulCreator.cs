using System;
using System.CodeDom.Compiler;
using System.Text;
using Microsoft.CSharp;
using QuaviLor.Dashboard.Components;

namespace QuaviLor.Dul
{
	/// <summary>
	/// Compiles the component classes of a .dul file (ProjectFile), each deriving from
	/// ComponentControl, into a DLL (OutputFile).
	/// </summary>
	public class DulCreator
	{
		public bool Debug = false;
		public string ProjectFile = "";
		public string OutputFile = "";

		/// <summary>
		/// When the source does not compile, writes the compiler's errors to standard error and
		/// returns without a DLL; the caller's check of the file reports the failure.
		/// </summary>
		public void CreateAssembly()
		{
			MultiDulFile mdf = new MultiDulFile();
			mdf.Deserialize(ProjectFile);

			StringBuilder sbSource = new StringBuilder("using System;\nusing System.Drawing;\nusing System.Windows.Forms;\nusing QuaviLor.Dashboard.Components;\nusing QuaviLor.Dashboard.Components.Attributes;\n");
			foreach (DulDBControl dcControl in mdf.theData.InnerDulDBControl)
			{
				if (dcControl.Attribute != null)
					foreach (string strAttribute in dcControl.Attribute)
						sbSource.Append("[" + strAttribute + "]\n");
				sbSource.Append("public class " + dcControl.Name + " : ComponentControl\n{\n" + dcControl.Code + "\n}\n");
			}

			CompilerParameters cpParams = new CompilerParameters(new string[] {"System.dll", "System.Drawing.dll", "System.Windows.Forms.dll", typeof(ComponentControl).Assembly.Location}, OutputFile, Debug);
			CompilerResults crResults = new CSharpCodeProvider().CompileAssemblyFromSource(cpParams, sbSource.ToString());
			if (crResults.Errors.HasErrors)
			{
				StringBuilder sbErrors = new StringBuilder("Compiling " + ProjectFile + " failed:");
				foreach (CompilerError ceError in crResults.Errors)
					sbErrors.Append("\n" + ceError.ToString());
				Console.Error.WriteLine(sbErrors.ToString());
			}
		}
	}
}
