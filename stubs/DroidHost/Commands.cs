// The stand-in host program for Android's part: starts the Android stand-in with the app's data folder,
// creates DroidApp and its launcher activity, runs the UI loop and does what a user does by touch, one typed
// command at a time. Program.cs feeds it stdin; a test can call Start and Run itself.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Runtime;
using Android.Support.Design.Widget;
using Android.Support.V4.Widget;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using telrizo.FOMO.Droid;

namespace DroidHost
{
	/// <summary>
	/// Runs the app one text command at a time. Start points HOME and Essentials' app data folder
	/// at the data folder, resets and starts the host, then waits until the UI loop is idle. Run
	/// splits off the verb, waits for idle again and dispatches the command. It turns any exception
	/// into an "error:" line and appends each app error recorded since the last call, counted by
	/// errorsSeen. Views are found by id name in the top activity's content tree, with shown ones
	/// first, and screen prints that tree together with dialogs and shared texts. Waiting pumps the
	/// UI loop, because the app's task continuations are posted there.
	/// </summary>
	public class Commands
	{
		public const string Help = @"Commands (<id> is a view's id name as the screen shows it after #; rows count from 0):
  screen                  the current screen: activity, views, texts, states, list rows, web text, open dialog, texts shared
  tap <id>                tap a view                 long <id>   long-press a view
  type <id> <text>        type text into a field (it replaces what is there)
  row [<list>] <n> [<id>] tap row n of a list (the first one shown if no list id), or the view <id> in that row
  pull <id>               pull a list down to refresh it
  nav <item>              pick a bottom-navigation item (its title or id)
  press <button>          press a button of the open dialog
  back                    the back key
  signin <email>          sign in with this e-mail on the Google sign-in page
  push <json>             a push message arrives, e.g. push {""Title"":""Hi"",""Content"":""Hello"",""DataContent"":""nodata""}
  token                   Firebase issues a new push token
  jobs                    run the scheduled jobs
  toasts                  the toasts shown so far
  notifications [<n>]     the notifications shown; with n, tap notification n
  wait <seconds>          let the app work longer (every command first waits until the app is idle for a moment)
  help, quit";

		int errorsSeen;

		public bool Quit { get; private set; }

		/// <summary>Starts the app on the data folder (a new process as Android would start it) and waits until it is idle.</summary>
		public void Start(string dataDir)
		{
			// As on Android, the app's personal folder and Essentials' app data folder are one folder; .NET's personal
			// folder on Linux is HOME/Documents, so HOME is the data folder.
			var files = Directory.CreateDirectory(Path.Combine(Path.GetFullPath(dataDir), "Documents")).FullName;
			Environment.SetEnvironmentVariable("HOME", Path.GetFullPath(dataDir));
			Xamarin.Essentials.FileSystem.AppDataDirectory = files;
			AndroidHost.Reset();
			errorsSeen = 0;
			AndroidHost.Start(typeof(DroidApp), dataDir);
			Idle();
		}

		/// <summary>Runs one command line once the UI loop has been idle for a moment; returns what it shows.</summary>
		public string Run(string commandLine)
		{
			var parts = (commandLine ?? "").Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
			if (parts.Length == 0) return "";
			var arg = parts.Length > 1 ? parts[1].Trim() : "";
			Idle();
			string result;
			try { result = Do(parts[0].ToLowerInvariant(), arg); }
			catch (Exception ex) { result = "error: " + (ex is TargetInvocationException t ? t.InnerException : ex).Message; }
			lock (AndroidHost.Errors)
				for (; errorsSeen < AndroidHost.Errors.Count; errorsSeen++)
					result += "\n! app error: " + AndroidHost.Errors[errorsSeen].GetType().Name + ": " + AndroidHost.Errors[errorsSeen].Message;
			return result;
		}

		string Do(string verb, string arg)
		{
			switch (verb)
			{
				case "help": return Help;
				case "screen": return Screen();
				case "tap": return Tap(Find(arg));
				case "long": return Find(arg).PerformLongClick() ? "ok" : "nothing happens on a long press of #" + arg;
				case "pull": (Find(arg) as SwipeRefreshLayout ?? throw new Exception("#" + arg + " can't be pulled to refresh")).PerformRefresh(); return "ok";
				case "type":
					var a = arg.Split(' ', 2);
					(Find(a[0]) as TextView ?? throw new Exception("#" + a[0] + " takes no text")).Text = a.Length > 1 ? a[1] : "";
					return "ok";
				case "row": return Row(arg.Split(' ', StringSplitOptions.RemoveEmptyEntries));
				case "nav": return Nav(arg);
				case "press":
					var d = AndroidHost.Dialogs.LastOrDefault() as AlertDialog ?? throw new Exception("no dialog is open");
					return d.Press(arg) ? "ok" : "the dialog has no button " + arg + " (it has: " + string.Join(", ", d.ButtonTexts) + ")";
				case "back": AndroidHost.Back(); return "ok";
				case "signin": return SignIn(arg);
				case "push":
					Await(AndroidHost.DeliverPush(JsonSerializer.Deserialize<Dictionary<string, string>>(arg)));
					return "delivered";
				case "token":
					Await(AndroidHost.RefreshPushToken());
					return "new push token " + AndroidHost.PushToken;
				case "jobs":
					var jobs = AndroidHost.Jobs.ToList();
					AndroidHost.RunJobs();
					return jobs.Count == 0 ? "no job is scheduled" : string.Join("\n", jobs.Select(j => $"ran job {j.Id} {j.Service.Class.Type.Name}"));
				case "toasts":
					lock (AndroidHost.Toasts) return List(AndroidHost.Toasts);
				case "notifications":
					lock (AndroidHost.Notifications)
					{
						if (arg == "") return List(AndroidHost.Notifications.Select(n => n + (n.BigText != null && n.BigText != n.Text ? " | " + n.BigText : "")));
						AndroidHost.TapNotification(AndroidHost.Notifications[int.Parse(arg)]);
						return "ok";
					}
				case "wait":
					var end = DateTime.UtcNow.AddSeconds(double.Parse(arg == "" ? "1" : arg, CultureInfo.InvariantCulture));
					while (DateTime.UtcNow < end) { AndroidHost.Pump(); Thread.Sleep(5); }
					return "ok";
				case "quit": case "exit": Quit = true; return "bye";
				default: return "unknown command " + verb + "; type help";
			}
		}

		static void Idle() => AndroidHost.RunUntilIdle(700, 30000);

		/// <summary>Waits for a task while the UI loop runs (its continuations are posted there).</summary>
		static void Await(Task task)
		{
			var end = DateTime.UtcNow.AddSeconds(60);
			while (!task.IsCompleted && DateTime.UtcNow < end) { AndroidHost.Pump(); Thread.Sleep(5); }
			if (!task.IsCompleted) throw new TimeoutException("no answer within 60 s");
			task.GetAwaiter().GetResult();
		}

		static string List(IEnumerable<object> items)
		{
			var lines = items.Select((x, i) => i + ": " + x).ToList();
			return lines.Count == 0 ? "(none)" : string.Join("\n", lines);
		}

		static IEnumerable<View> All(View v)
		{
			yield return v;
			if (v is ViewGroup g)
				for (int i = 0; i < g.ChildCount; i++)
					foreach (var c in All(g.GetChildAt(i))) yield return c;
		}

		static bool Shown(View v)
		{
			for (; v != null; v = v.Parent)
				if (v.Visibility != ViewStates.Visible) return false;
			return true;
		}

		static int Depth(View v) => v.Parent == null ? 0 : 1 + Depth(v.Parent);

		static View Find(string id, View root = null)
		{
			root ??= (AndroidHost.Top ?? throw new Exception("no activity is shown")).ContentView;
			return All(root).Where(v => v.Id != View.NoId && AndroidHost.IdName(v.Id) == id).OrderBy(v => Shown(v) ? 0 : 1).FirstOrDefault()
				?? throw new Exception("no view #" + id + " here");
		}

		static string Tap(View v)
		{
			if (!Shown(v)) return "#" + AndroidHost.IdName(v.Id) + " is not shown";
			return v.PerformClick() ? "ok" : "nothing happens on a tap of " + v;
		}

		static string Row(string[] a)
		{
			// Without a list id: the first list shown.
			if (a.Length > 0 && int.TryParse(a[0], out _))
				a = a.Prepend(null).ToArray();
			if (a.Length < 2) throw new Exception("row [<list>] <n> [<id>]");
			var list = (a[0] == null ? All(AndroidHost.Top.ContentView).OfType<RecyclerView>().FirstOrDefault(Shown) : Find(a[0])) as RecyclerView
				?? throw new Exception("no list " + a[0]);
			var row = list.GetChildAt(int.Parse(a[1])) ?? throw new Exception("the list has " + list.ChildCount + " rows");
			// A tap on a row lands on its deepest clickable view (a check box before the row's own click).
			return Tap(a.Length > 2 ? Find(a[2], row) : All(row).Where(v => v.Clickable).OrderByDescending(Depth).FirstOrDefault() ?? row);
		}

		static string Nav(string item)
		{
			foreach (var nav in All(AndroidHost.Top.ContentView).OfType<BottomNavigationView>().Where(Shown))
				foreach (var m in nav.MenuItems)
					if (string.Equals(m.Title, item, StringComparison.OrdinalIgnoreCase) || AndroidHost.IdName(m.ItemId) == item)
					{
						nav.SelectedItemId = m.ItemId;
						return "ok";
					}
			throw new Exception("no bottom-navigation item " + item);
		}

		/// <summary>On the Google sign-in page the user types the e-mail and presses Next.</summary>
		static string SignIn(string email)
		{
			var browser = AndroidHost.Top as BrowserActivity ?? throw new Exception("the sign-in page is not open");
			if (browser.WebView.Data == null) Await(browser.Navigate(browser.WebView.Url));
			Await(browser.SubmitForm(new Dictionary<string, string> { ["email"] = email, ["action"] = "allow" }));
			return browser.IsFinishing ? "ok" : "the page stays: " + PageText(browser.WebView.Data);
		}

		static string PageText(string html)
			=> WebUtility.HtmlDecode(Regex.Replace(Regex.Replace(Regex.Replace(html, "<(script|style).*?</\\1>", " ", RegexOptions.Singleline | RegexOptions.IgnoreCase), "<[^>]+>", " "), "\\s+", " ")).Trim();

		public static string Screen()
		{
			var top = AndroidHost.Top;
			if (top == null) return "(no activity: the app is closed)";
			var sb = new StringBuilder("== " + top.GetType().Name + " ==\n");
			for (int i = 0; i < top.ContentView.ChildCount; i++) Tree(sb, top.ContentView.GetChildAt(i), 0);
			foreach (var d in AndroidHost.Dialogs.ToList())
				sb.AppendLine(d is AlertDialog a ? $"dialog \"{a.Title}\": {a.Message} [{string.Join("] [", a.ButtonTexts)}]" : "dialog " + d.GetType().Name);
			lock (AndroidHost.OutsideIntents)
				foreach (var i in AndroidHost.OutsideIntents.Where(i => i.Action == Android.Content.Intent.ActionSend))
					sb.AppendLine($"shared {i.Type}: {i.GetStringExtra(Android.Content.Intent.ExtraText)}");
			return sb.ToString().TrimEnd();
		}

		/// <summary>
		/// One line per view with its id, text and state (a plain layout without an id is left out: its children take its
		/// place); a list row is one line of its views joined by " | ", leaving out empty texts and layouts.
		/// </summary>
		static void Tree(StringBuilder sb, View v, int depth, bool inRow = false)
		{
			var head = v.GetType().Name + (v.Id == View.NoId ? "" : " #" + AndroidHost.IdName(v.Id));
			var line = new StringBuilder(head);
			if (v is TextView t)
			{
				line.Append(t.Text != "" ? " \"" + t.Text.Replace("\n", "\\n") + "\"" : t.Hint != null ? " (hint \"" + t.Hint + "\")" : "");
				if (t is CompoundButton c) line.Append(c.Checked ? " [x]" : " [ ]");
			}
			if (v is ProgressBar p && !p.Indeterminate && p.Progress > 0) line.Append(" " + p.Progress + "%");
			if (v is ImageView img && (img.ImageUrl ?? img.Drawable?.Source) != null) line.Append(" image " + (img.ImageUrl ?? img.Drawable.Source));
			if (v is WebView w) line.Append(w.Data != null ? " text: " + PageText(w.Data) : " url " + w.Url);
			if (v is BottomNavigationView nav) line.Append(" items: " + string.Join(" | ", nav.MenuItems.Select(m => m.Title + (m.IsChecked ? "*" : ""))));
			var shown = v.Visibility == ViewStates.Visible;
			if (!shown) line.Append(" (" + v.Visibility.ToString().ToLowerInvariant() + ")");
			var plain = v.GetType() == typeof(LinearLayout) || v.GetType() == typeof(FrameLayout) || v.GetType() == typeof(RelativeLayout) || v.GetType() == typeof(ViewGroup);
			var empty = line.Length == head.Length && (v is ViewGroup || v is TextView);
			if (inRow ? !empty : !plain || v.Id != View.NoId || !shown)
			{
				sb.Append(' ', depth * 2).Append(line).Append('\n');
				depth++;
			}
			if (!shown || v is BottomNavigationView) return;
			for (int i = 0; v is ViewGroup g && i < g.ChildCount; i++)
			{
				if (!(v is RecyclerView)) { Tree(sb, g.GetChildAt(i), depth, inRow); continue; }
				var row = new StringBuilder();
				Tree(row, g.GetChildAt(i), 0, true);
				sb.Append(' ', depth * 2).Append("row " + i + ": ")
					.AppendJoin(" | ", row.ToString().Split('\n', StringSplitOptions.RemoveEmptyEntries).Select(l => l.Trim())).Append('\n');
			}
		}
	}
}
