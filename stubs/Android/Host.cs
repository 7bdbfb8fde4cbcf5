// Stand-in for the Android system around the app: the UI loop (main looper), the activity stack and
// intent resolution, what the system shows (toasts, notifications, dialogs), the job scheduler's runs, push
// delivery, resource ids read from the app's Resource class, and a plain web browser. The host program
// (or a test) drives it through AndroidHost.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Android.App;
using Android.App.Job;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Webkit;

namespace Android.Runtime
{
	public static class AndroidHost
	{
		sealed class UiLoop : SynchronizationContext
		{
			public override void Post(SendOrPostCallback d, object state) => AndroidHost.Post(() => d(state));
		}

		static readonly Queue<Action> queue = new Queue<Action>();
		static Thread uiThread;
		internal static readonly SynchronizationContext Loop = new UiLoop();

		/// <summary>The app's data folder (Context.FilesDir is its "files" folder, external storage its "sdcard").</summary>
		public static string DataDir { get; set; } = Path.Combine(AppContext.BaseDirectory, "data");
		public static string ResourceDir { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");
		public static string AssetDir { get; set; } = Path.Combine(AppContext.BaseDirectory, "Assets");
		public static bool NetworkConnected { get; set; } = true;
		public static string PushToken { get; private set; }
		public static Application App { get; private set; }

		/// <summary>Started activities, bottom first, until destroyed.</summary>
		public static readonly List<Activity> Activities = new List<Activity>();
		public static readonly List<string> Toasts = new List<string>();
		public static readonly List<Notification> Notifications = new List<Notification>();
		public static readonly List<Dialog> Dialogs = new List<Dialog>();
		public static readonly List<JobInfo> Jobs = new List<JobInfo>();
		/// <summary>Intents no activity of the app handles (e.g. a share), as the system's chooser would get them.</summary>
		public static readonly List<Intent> OutsideIntents = new List<Intent>();
		/// <summary>Exceptions thrown by work on the UI loop (on a device, a crash).</summary>
		public static readonly List<Exception> Errors = new List<Exception>();
		public static readonly HashSet<string> GrantedPermissions = new HashSet<string>();

		public static Activity Top => Activities.LastOrDefault(a => !a.IsFinishing && !a.IsDestroyed);
		public static bool IsUiThread => Thread.CurrentThread == uiThread;
		public static bool IsIdle { get { lock (queue) return queue.Count == 0 && httpInFlight == 0; } }

		/// <summary>HTTP requests of the process still waiting for their answer (System.Net.Http's diagnostic events).</summary>
		static int httpInFlight;
		static readonly IDisposable httpWatch = System.Diagnostics.DiagnosticListener.AllListeners.Subscribe(new Watch<System.Diagnostics.DiagnosticListener>(l =>
		{
			if (l.Name == "HttpHandlerDiagnosticListener")
				// (An answer to a request sent before this subscription is not counted below zero.)
				l.Subscribe(new Watch<KeyValuePair<string, object>>(e =>
				{
					if (e.Key == "System.Net.Http.Request") Interlocked.Increment(ref httpInFlight);
					else if (Interlocked.Decrement(ref httpInFlight) < 0) Interlocked.Increment(ref httpInFlight);
				}),
					name => name == "System.Net.Http.Request" || name == "System.Net.Http.Response");
		}));

		sealed class Watch<T> : IObserver<T>
		{
			readonly Action<T> next;
			public Watch(Action<T> next) { this.next = next; }
			public void OnNext(T value) => next(value);
			public void OnError(Exception error) { }
			public void OnCompleted() { }
		}

		public static void Post(Action action) { lock (queue) queue.Enqueue(action); }

		/// <summary>Runs what is queued on the UI loop (the calling thread becomes the UI thread); returns how many ran.</summary>
		public static int Pump()
		{
			uiThread = Thread.CurrentThread;
			SynchronizationContext.SetSynchronizationContext(Loop);
			int n = 0;
			while (true)
			{
				Action a;
				lock (queue) { if (queue.Count == 0) return n; a = queue.Dequeue(); }
				n++;
				try { a(); }
				catch (Exception ex) { lock (Errors) Errors.Add(ex); Console.Error.WriteLine("UI loop: " + ex); }
			}
		}

		/// <summary>Pumps until nothing has been queued (UI loop, thread pool) and no HTTP request was waiting for quietMs; false if still busy after timeoutMs.</summary>
		public static bool RunUntilIdle(int quietMs = 300, int timeoutMs = 30000)
		{
			var start = DateTime.UtcNow;
			for (var last = start; ; Thread.Sleep(5))
			{
				if (Pump() > 0 || Volatile.Read(ref httpInFlight) > 0 || ThreadPool.PendingWorkItemCount > 0) last = DateTime.UtcNow;
				if ((DateTime.UtcNow - last).TotalMilliseconds >= quietMs) return true;
				if ((DateTime.UtcNow - start).TotalMilliseconds >= timeoutMs) return false;
			}
		}

		/// <summary>
		/// Creates the application (its (IntPtr, JniHandleOwnership) or plain constructor), runs OnCreate, hands out
		/// the push token and starts the MainLauncher activity. The calling thread is the UI thread from then on;
		/// run the loop with Pump/RunUntilIdle.
		/// </summary>
		public static Application Start(Type applicationType, string dataDir)
		{
			DataDir = Directory.CreateDirectory(dataDir).FullName;
			uiThread = Thread.CurrentThread;
			SynchronizationContext.SetSynchronizationContext(Loop);
			var ctor = applicationType.GetConstructor(new[] { typeof(IntPtr), typeof(JniHandleOwnership) });
			App = (Application)(ctor != null ? ctor.Invoke(new object[] { IntPtr.Zero, JniHandleOwnership.DoNotTransfer }) : Activator.CreateInstance(applicationType));
			App.OnCreate();
			var token = Path.Combine(DataDir, "fcm_token");
			if (File.Exists(token)) PushToken = File.ReadAllText(token);
			else RefreshPushToken();
			var launcher = AppTypes<Activity>().FirstOrDefault(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true)
				?? throw new InvalidOperationException("No activity has MainLauncher = true");
			StartActivity(new Intent(App, launcher));
			return App;
		}

		/// <summary>Forgets all activities, lists and queued work (between tests in one process).</summary>
		public static void Reset()
		{
			lock (queue) queue.Clear();
			foreach (var list in new System.Collections.IList[] { Activities, Toasts, Notifications, Dialogs, Jobs, OutsideIntents, Errors })
				lock (list) list.Clear();
			App = null;
			Xamarin.Auth.OAuth2Authenticator.Open = null;
		}

		internal static void StartActivity(Intent intent) => Post(() => Launch(intent));

		static void Launch(Intent intent)
		{
			var type = intent.Component?.Class.Type ?? AppTypes<Activity>().FirstOrDefault(t => t.GetCustomAttributes<IntentFilterAttribute>().Any(f =>
				f.Actions.Contains(intent.Action) && (f.DataSchemes == null || f.DataSchemes.Contains(intent.Data?.Scheme))));
			if (type == null)
			{
				lock (OutsideIntents) OutsideIntents.Add(intent);
				if (intent.Action != Intent.ActionView || (intent.Data?.Scheme != "http" && intent.Data?.Scheme != "https")) return;
				type = typeof(BrowserActivity);
			}
			var prev = Top;
			var activity = (Activity)Activator.CreateInstance(type);
			activity.Intent = intent;
			prev?.PerformPause();
			Activities.Add(activity);
			activity.PerformCreate();
			if (prev != null && prev.GetType().GetCustomAttribute<ActivityAttribute>()?.NoHistory == true) prev.Finish();
		}

		/// <summary>The back key: cancels the open dialog, else goes to the top activity.</summary>
		public static void Back()
		{
			if (Dialogs.Count > 0) Dialogs.Last().Cancel();
			else Top?.OnKeyUp(Keycode.Back, new KeyEvent(KeyEventActions.Up, Keycode.Back));
		}

		/// <summary>Runs every scheduled job once (OnStartJob on a new service object); returns how many ran.</summary>
		public static int RunJobs()
		{
			var jobs = Jobs.ToList();
			foreach (var job in jobs) Service<JobService>(job.Service.Class.Type).OnStartJob(new JobParameters(job.Id));
			return jobs.Count;
		}

		/// <summary>A push message arrives: each FirebaseMessagingService of the app gets it on a worker thread.</summary>
		public static Task DeliverPush(IDictionary<string, string> data, string messageType = null)
			=> Task.WhenAll(AppTypes<Firebase.Messaging.FirebaseMessagingService>().Select(t => Task.Run(() =>
				Service<Firebase.Messaging.FirebaseMessagingService>(t).OnMessageReceived(new Firebase.Messaging.RemoteMessage(data, messageType)))));

		/// <summary>Firebase issues a new token (kept in the data folder); the app's FirebaseInstanceIdServices are told.</summary>
		public static Task RefreshPushToken()
		{
			PushToken = "fcm-" + Guid.NewGuid().ToString("N");
			File.WriteAllText(Path.Combine(DataDir, "fcm_token"), PushToken);
			return Task.WhenAll(AppTypes<Firebase.Iid.FirebaseInstanceIdService>().Select(t => Task.Run(() =>
				Service<Firebase.Iid.FirebaseInstanceIdService>(t).OnTokenRefresh())));
		}

		static T Service<T>(Type type) where T : Service
		{
			var s = (T)Activator.CreateInstance(type);
			s.OnCreate();
			return s;
		}

		/// <summary>Taps a shown notification: its content intent is sent; an auto-cancel one goes away.</summary>
		public static void TapNotification(Notification n)
		{
			n.ContentIntent?.Send();
			if (n.AutoCancel) lock (Notifications) Notifications.Remove(n);
		}

		static readonly Dictionary<Assembly, Type[]> typesOf = new Dictionary<Assembly, Type[]>();

		/// <summary>The concrete types deriving from T in the loaded assemblies (the app's, not this stand-in's).</summary>
		public static List<Type> AppTypes<T>()
		{
			lock (typesOf)
				return AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic && a != typeof(AndroidHost).Assembly)
					.SelectMany(a => typesOf.TryGetValue(a, out var ts) ? ts : typesOf[a] = Types(a))
					.Where(t => typeof(T).IsAssignableFrom(t) && !t.IsAbstract && !t.ContainsGenericParameters).ToList();
		}

		static Type[] Types(Assembly a)
		{
			try { return a.GetTypes(); }
			catch (ReflectionTypeLoadException e) { return e.Types.Where(x => x != null).ToArray(); }
		}

		#region Resources: ids by reflection on the app's Resource class ("Kind/name" and "Kind/id"), values from Resources/values/*.xml
		static readonly Dictionary<string, object> res = new Dictionary<string, object>();
		static Dictionary<string, string> values;
		static int nextId = 0x7f0f0000;

		static object Res(string key)
		{
			lock (res)
			{
				if (!res.ContainsKey("Loaded"))
					foreach (var kind in AppTypes<object>().Where(t => t.Name == "Resource" && !t.IsNested).SelectMany(t => t.GetNestedTypes()))
						foreach (var f in kind.GetFields().Where(f => f.IsLiteral && f.FieldType == typeof(int)))
						{
							res["Loaded"] = true;
							res[kind.Name + "/" + f.Name] = f.GetValue(null);
							res.TryAdd(kind.Name + "/" + f.GetValue(null), f.Name);
						}
				return res.TryGetValue(key, out var v) ? v : null;
			}
		}

		/// <summary>The app's Resource.&lt;kind&gt;.&lt;name&gt;; an id name the app has no constant for gets a new id.</summary>
		public static int ResourceId(string kind, string name)
		{
			if (Res(kind + "/" + name) is int id) return id;
			if (kind != "Id") throw new Content.Res.Resources.NotFoundException(kind.ToLowerInvariant() + "/" + name);
			lock (res)
			{
				res["Id/" + name] = id = nextId++;
				res["Id/" + id] = name;
			}
			return id;
		}

		public static string ResourceName(string kind, int id) => Res(kind + "/" + id) as string;

		/// <summary>The id's name (Resource.Id), for printing and finding views.</summary>
		public static string IdName(int id) => id == Android.Resource.Id.Content ? "content" : ResourceName("Id", id) ?? id.ToString();

		/// <summary>The value of &lt;type name="..."&gt; (string, color...) in Resources/values for the app's resource id.</summary>
		public static string ResourceValue(string type, int id)
		{
			var key = type + "/" + ResourceName(char.ToUpperInvariant(type[0]) + type.Substring(1), id);
			lock (res)
			{
				if (values == null)
				{
					values = new Dictionary<string, string>();
					var dir = Path.Combine(ResourceDir, "values");
					foreach (var file in Directory.Exists(dir) ? Directory.GetFiles(dir, "*.xml") : new string[0])
						foreach (var e in XDocument.Load(file).Root.Elements().Where(e => e.Attribute("name") != null))
							values[e.Name.LocalName + "/" + e.Attribute("name").Value] = e.Value;
				}
				while (values.TryGetValue(key, out var v))
				{
					if (!v.StartsWith("@")) return v;
					key = v.Substring(1);
				}
			}
			throw new Content.Res.Resources.NotFoundException(key);
		}
		#endregion
	}

	/// <summary>
	/// The web browser an http(s) ACTION_VIEW intent opens. It shows the URL (WebView.Url) without fetching it;
	/// Navigate fetches a page and SubmitForm posts the page's form, both following redirects; a redirect to another
	/// scheme (an app's redirect URI) is handed back to the system as an intent and the browser closes.
	/// </summary>
	public class BrowserActivity : Activity
	{
		static readonly HttpClient http = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });
		public WebView WebView { get; private set; }

		protected override void OnCreate(Bundle savedInstanceState)
		{
			WebView = new WebView(this);
			SetContentView(WebView);
			WebView.LoadUrl(Intent.Data.ToString());
		}

		/// <summary>Host: go to a URL (a tapped link).</summary>
		public Task Navigate(string url) => Go(url, null);

		/// <summary>Leaving the page with the back key cancels the sign-in that is open (Xamarin.Auth).</summary>
		public override void OnBackPressed()
		{
			base.OnBackPressed();
			var auth = Xamarin.Auth.OAuth2Authenticator.Open;
			Xamarin.Auth.OAuth2Authenticator.Open = null;
			auth?.OnCancelled();
		}

		/// <summary>Host: fill in the shown page's first form (its hidden fields plus these) and submit it.</summary>
		public Task SubmitForm(IDictionary<string, string> fields)
		{
			var html = WebView.Data ?? "";
			var form = Regex.Match(html, "<form[^>]*>", RegexOptions.IgnoreCase).Value;
			string Attr(string tag, string name) => WebUtility.HtmlDecode(Regex.Match(tag, name + "=\"([^\"]*)\"", RegexOptions.IgnoreCase).Groups[1].Value);
			var values = Regex.Matches(html, "<input[^>]*type=\"hidden\"[^>]*>", RegexOptions.IgnoreCase)
				.ToDictionary(m => Attr(m.Value, "name"), m => Attr(m.Value, "value"));
			foreach (var f in fields) values[f.Key] = f.Value;
			var action = new System.Uri(new System.Uri(WebView.Url), Attr(form, "action")).ToString();
			var content = new FormUrlEncodedContent(values);
			return Attr(form, "method").ToLowerInvariant() == "post" ? Go(action, content) : Go(action + "?" + content.ReadAsStringAsync().Result, null);
		}

		async Task Go(string url, HttpContent post)
		{
			for (int hops = 0; hops < 10; hops++)
			{
				var uri = new System.Uri(url);
				if (uri.Scheme != "http" && uri.Scheme != "https")
				{
					StartActivity(new Intent(Intent.ActionView, Net.Uri.Parse(url)));
					Finish();
					return;
				}
				var message = new HttpRequestMessage(post == null ? HttpMethod.Get : HttpMethod.Post, uri) { Content = post };
				try
				{
					using (var r = await http.SendAsync(message))
					{
						if (r.Headers.Location != null)
						{
							url = new System.Uri(uri, r.Headers.Location).AbsoluteUri;
							post = null;
							continue;
						}
						WebView.LoadDataWithBaseURL(url, await r.Content.ReadAsStringAsync(), "text/html", "utf-8", null);
					}
				}
				catch (HttpRequestException ex)
				{
					WebView.LoadDataWithBaseURL(url, "net::ERR " + ex.Message, "text/html", "utf-8", null);
				}
				return;
			}
		}
	}
}
