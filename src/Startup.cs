/*
 * Launches the login client by running a DLL's startup Main inside a separate application domain.
 * Main prefers an updated DLL from versioned folders under the user's login path and falls back to
 * a DefaultLogin copy beside the executable. The static assemblyExists flag records whether an
 * updated DLL was chosen, and it is handed to the LoginProxy created in the new domain.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using VelriRen.PSA.Domain.Shared.Login;
using VelriRen.PSA.Login.Common;

namespace VelriRen.PSA
{
	public class Startup
	{
		public const string dllFile = "VelriRen.PSA.Login.dll";
		public const string applicationStartup = "VelriRen.PSA.Login.Startup";
		public static string defaultAssemblyDir = AppDomain.CurrentDomain.BaseDirectory;
		public const string defaultAssemblyFolder = "\\DefaultLogin\\";
		public static string loginAssemblyFile;
		public static string[] assemblyFiles;
		public static bool loadDefault = false;
		public static bool assemblyExists = false;

		[STAThread]
		public static void Main(string[] args)
		{
			string filesLocation = ClientConfig.GetLoginAssemblyPath();

			foreach (var arg in args)
			{
				if (arg.Equals("/default", StringComparison.CurrentCultureIgnoreCase))
				{
					loadDefault = true;
					break;
				}
			}

			string defaultAssemblyPath = defaultAssemblyDir + defaultAssemblyFolder + dllFile;

			try
			{
				// The /default argument skips the search, and an empty result also selects the
				// default DLL. If the login folder is missing, Directory.GetDirectories throws,
				// and the catch below then loads the default.
				string assemblyPath = loadDefault ? "" : getLoginAssemblyPath(filesLocation);
				if (!string.IsNullOrEmpty(assemblyPath))
				{
					assemblyExists = true;
					log("Starting login client from path " + assemblyPath);
					loadLoginAssembly(assemblyPath, args);
				}
				else
				{
					// Set so that a failing default load is only logged by the catch rather than
					// retried.
					loadDefault = true;
					log("Starting login client from path " + defaultAssemblyPath);
					loadLoginAssembly(defaultAssemblyPath, args);
				}
			}
			catch (Exception ex)
			{
				if (!loadDefault)
				{
					log("Error starting updated login client, falling back to default: " + ex.Message);
					log(ex.StackTrace);
					log("Starting login client from path " + defaultAssemblyPath);
					loadLoginAssembly(defaultAssemblyPath, args);
				}
				else
				{
					log("Error starting default client: " + ex.Message);
					log(ex.StackTrace);
				}
			}

		}

		public static string getLoginAssemblyPath(string assemblyLocation)
		{
			var versionFolders = Directory.GetDirectories(assemblyLocation);
			// sort directories in mem descending so that only top version pulled
			versionFolders = versionFolders
				.OrderByDescending(c => c).ToArray();

			if (versionFolders == null || versionFolders.Length == 0)
			{
				loginAssemblyFile = "";
			}
			else
			{
				for (int i = 0; i < versionFolders.Length; i++)
				{
					var directory = versionFolders[i];
					// Get the folder name
					var directoryName = Path.GetFileName(directory);

					assemblyFiles = Directory.GetFiles(directory, dllFile);
					if (assemblyFiles.Length > 0 && isLoginNewerThanDefault(directoryName))
					{
						loginAssemblyFile = assemblyFiles[0];
						break;
					}
				}
				if (assemblyFiles.Length == 0)
					loginAssemblyFile = "";
			}

			return loginAssemblyFile;
		}

		protected static bool isLoginNewerThanDefault(string loginVersionString)
		{
			if (string.IsNullOrEmpty(loginVersionString))
			{
				return false;
			}

			string defaultVersion = LoginVersion.AssemblyVersionNumberLoginFile;
			try
			{
				var loginVersion = new Version(loginVersionString);
				var defaultLoginVersion = new Version(defaultVersion);

				return loginVersion.CompareTo(defaultLoginVersion) > 0;
			}
			catch (Exception e)
			{
				log($"Version comparison failed for login folder version and default version: {loginVersionString} and {defaultVersion} with error: {e.Message}");
				return false;
			}
		}

		protected static void loadLoginAssembly(string loginAssemblyPath, string[] loginArgs)
		{ 
            var setup = new AppDomainSetup();
            // Shadow copying makes the domain load a copy of the DLL, so the file on disk stays
            // free to be replaced.
            setup.ShadowCopyFiles = "true";
            var domain = AppDomain.CreateDomain("login", null, setup);
            // Static fields are separate in each domain, so the flag travels as domain data.
            // Because LoginProxy is a MarshalByRefObject, the unwrapped object is a proxy, and
            // StartApplication runs inside the new domain.
            domain.SetData("assemblyExists", assemblyExists);
            var type = typeof(LoginProxy);
            var proxy = (LoginProxy)domain.CreateInstanceAndUnwrap(type.Assembly.FullName, type.FullName);
            proxy.StartApplication(loginAssemblyPath, loginArgs);
		}

		private static void log(string message)
		{
			Console.WriteLine(message);
		}

		public class LoginProxy : MarshalByRefObject
		{
			public void StartApplication(string loginAssemblyPath, string[] loginArgs)
			{
				assemblyExists = (bool)AppDomain.CurrentDomain.GetData("assemblyExists");
				startApplication(Assembly.LoadFrom(loginAssemblyPath), loginArgs);
			}

			private void startApplication(Assembly startUpAssembly, string[] args)
			{
				// A public Main is invoked directly. A non-public Main, or the default DLL when
				// the type is missing, is tried only if an updated DLL was chosen; otherwise
				// nothing starts.
				Type startUp = startUpAssembly.GetType(Startup.applicationStartup);
				MethodInfo method;
				if (startUp != null)
				{
					method = startUp.GetMethod("Main");
					if (method != null)
					{
						invokeMainMethod(args, method, startUp);
					}
					else
					{
						if (assemblyExists)
						{
							method = getMain(startUp);
							invokeMainMethod(args, method, startUp);
						}
					}
				}
				else
				{
					if (assemblyExists)
					{
						startUp = Assembly.LoadFrom(defaultAssemblyDir + Startup.defaultAssemblyFolder + Startup.dllFile).GetType(Startup.applicationStartup);
						method = getMain(startUp);
						invokeMainMethod(args, method, startUp);
					}
				}
			}

			private MethodInfo getMain(Type startUp)
			{
				return startUp.GetMethod("Main", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance);
			}

			private void invokeMainMethod(string[] args, MethodInfo methodInfo, Type startUp)
			{
				var parameters = methodInfo.GetParameters();

				// Main is invoked on a fresh instance made with the parameterless constructor, so
				// the startup type needs one even when Main is static.
				object startInstance = Activator.CreateInstance(startUp, null);

				// Array.Resize creates a new array, so the caller's args are untouched. The added
				// /path: argument carries this launcher's assembly location.
				Array.Resize(ref args, args.Length + 1);
				args[args.Length - 1] = "/path:" + Assembly.GetExecutingAssembly().Location; 

				if (parameters.Length == 0)
					methodInfo.Invoke(startInstance, null); // doesn't require args
				else
					methodInfo.Invoke(startInstance, new object[] { args }); // requires args
			}
		}
	}
}
