using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace Solravio.Hemlock.Main
{
	class HemlockMain
	{
		public static void Main(string[] args)
		{
			// Enabled before anything else so forms created by the compiled program pick up visual
			// styles.
			Application.EnableVisualStyles();
			PrintLogo();
			if(args.Length == 0)
			{
				PrintUsage();
				return;
			}
			// PrintVersion exits the process, so control never reaches the file lookup with
			// "-version" as a file name.
			if(args[0].Equals("-version"))
			{
				PrintVersion();
			}
			FileInfo xamlFile = new FileInfo(args[0]);
			if(!xamlFile.Exists)
			{
				Console.WriteLine("Oops!! No file with name {0} found.", args[0]);
				return;
			}

			XamlDOM.XamlDocument xamdoc = null;
			string assemblyPath = null;
			try
			{
				xamdoc = XamlPE.Engine.Parse(xamlFile);
				CompilerResults cr = XamlXF.XamlTransformer.Transform(xamdoc, args[0], ".\\");
				Assembly ourasm;
				// A nonzero native return value means compilation failed; the errors are printed,
				// nothing is run and the exit code is 1.
				if(cr.NativeCompilerReturnValue == 0)
				{
					ourasm = cr.CompiledAssembly;
					assemblyPath = cr.PathToAssembly;
					if(ourasm.EntryPoint != null)
					{
						MethodInfo mi = ourasm.EntryPoint;
						mi.Invoke(null, new object[0]);
					}
				}
				else
				{
					Console.WriteLine("Error !!"); 
					foreach(CompilerError ce in cr.Errors)
					{
						Console.WriteLine(ce.ToString());
					}
					Environment.Exit(1);
				}
			}
			catch(TargetParameterCountException)
			{
				// Reached when the entry point declares parameters (such as string[] args) and the
				// empty array does not match them; the compiled file is then started as its own
				// process instead. assemblyPath is set before Invoke, so it is filled here.
				Process proc = new Process();
				proc.StartInfo.FileName = assemblyPath;
				proc.StartInfo.UseShellExecute = false;
				proc.Start();
				Environment.Exit(0);
			}
			catch(Exception ex)
			{
				Console.WriteLine("Got a Exception !!");
				Console.WriteLine("Exception: {0}", ex.GetType());
				Console.WriteLine("Message: {0}", ex.Message);
				Console.WriteLine("Stack Trace\r\n{0}", ex.StackTrace);
				if(ex.InnerException != null)
				{
					Console.WriteLine("Inner Exception: {0}", ex.InnerException.Message);
					Console.WriteLine("Stack Trace\r\n{0}", ex.InnerException.StackTrace);
				}
				// Exit code 1 marks any parse, compile or run failure.
				Environment.Exit(1);
			}
		}

		private static void PrintUsage()
		{
			Console.WriteLine("Usage: {0} [options] xamlfile.xaml", Assembly.GetExecutingAssembly().GetName().Name);
			Console.WriteLine("");
			Console.WriteLine("Options:");
			Console.WriteLine("-version\t\tDisplays the version");
		}

		private static void PrintLogo()
		{
			Console.WriteLine("Hemlock Standalone - XaML Portion - SOLRAVIO");
			Console.WriteLine("Available under GNU GPL");
		}

		private static void PrintVersion()
		{
			Console.WriteLine("Current Version: {0}", Assembly.GetExecutingAssembly().GetName().Version);
			Console.Write("Build Type: ");
			Console.WriteLine("Debug Build");
			Environment.Exit(0);
		}
	}
}
