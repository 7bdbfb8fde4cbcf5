// The stand-in host program for Android's part: `dotnet run -c Release --project stubs/DroidHost -- <data folder>`
// starts the app and reads one command a line from stdin (type help), running the app's UI loop meanwhile.
using System;
using System.Threading.Tasks;
using Android.Runtime;

namespace DroidHost
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			if (args.Length != 1)
			{
				Console.Error.WriteLine("usage: DroidHost <app data folder>");
				return 2;
			}
			var host = new Commands();
			host.Start(args[0]);
			Console.WriteLine("The app runs (type help for the commands).");
			Console.WriteLine(host.Run("screen"));
			while (!host.Quit)
			{
				var read = Task.Run(Console.ReadLine);
				while (!read.Wait(20)) AndroidHost.Pump();
				if (read.Result == null) break;
				if (Console.IsInputRedirected) Console.WriteLine("> " + read.Result);
				Console.WriteLine(host.Run(read.Result));
			}
			return 0;
		}
	}
}
