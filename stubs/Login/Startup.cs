// Stand-in for the login client that the launcher starts: the real client is not part of this
// repository. It only says that it started, its assembly version and the arguments it received.
using System;

namespace VelriRen.PSA.Login
{
	public class Startup
	{
		public static void Main(string[] args)
		{
			Console.WriteLine("Stand-in login client " + typeof(Startup).Assembly.GetName().Version + " started with arguments: " + string.Join(" ", args));
		}
	}
}
