// Stand-in for Mono.Android's Android.App and Android.App.Job: the application, activities and their
// lifecycle, services, alert dialogs, notifications and the job scheduler. Everything shown is kept in
// AndroidHost's lists for the host program to read and act on.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Android
{
	public static class Resource
	{
		public static class Id
		{
			/// <summary>The activity's content frame (the app's own ids start at 0x7f000000).</summary>
			public const int Content = 0x01020002;
		}
	}
}

namespace Android.App
{
	public class Application : Context
	{
		public static Context Context { get; private set; }
		/// <summary>The one UI loop; the host program runs it (AndroidHost.Pump).</summary>
		public static SynchronizationContext SynchronizationContext => AndroidHost.Loop;

		public Application() { Context = this; }
		public Application(IntPtr javaReference, JniHandleOwnership transfer) : this() { }
		public override Context ApplicationContext => this;
		public virtual void OnCreate() { }
	}

	public class Activity : Context
	{
		readonly FrameLayout decor;
		bool resumed;

		public Activity() { decor = new FrameLayout(this) { Id = Android.Resource.Id.Content }; }

		public Intent Intent { get; set; }
		public bool IsFinishing { get; private set; }
		public bool IsDestroyed { get; private set; }
		public string Title { get; set; }
		public Android.Content.PM.ScreenOrientation RequestedOrientation { get; set; }
		public Window Window { get; } = new Window();
		public LayoutInflater LayoutInflater => LayoutInflater.From(this);
		/// <summary>The root of what the activity shows (id Android.Resource.Id.Content).</summary>
		public ViewGroup ContentView => decor;

		protected virtual void OnCreate(Bundle savedInstanceState) { }
		protected virtual void OnStart() { }
		protected virtual void OnPostCreate(Bundle savedInstanceState) { }
		protected virtual void OnResume() { }
		protected virtual void OnPause() { }
		protected virtual void OnStop() { }
		protected virtual void OnDestroy() { }
		public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults) { }

		public virtual bool OnKeyUp(Keycode keyCode, KeyEvent e)
		{
			if (keyCode == Keycode.Back) OnBackPressed();
			return keyCode == Keycode.Back;
		}

		public virtual void OnBackPressed() => Finish();

		public virtual void SetContentView(int layoutResID) => SetContentView(LayoutInflater.Inflate(layoutResID, null));

		public void SetContentView(View view) { decor.RemoveAllViews(); decor.AddView(view); }

		public T FindViewById<T>(int id) where T : View => decor.FindViewById<T>(id);
		public View FindViewById(int id) => decor.FindViewById(id);
		/// <summary>
		/// Always returns true and records nothing; Android instead throws when a feature is
		/// requested after content has been set.
		/// </summary>
		public bool RequestWindowFeature(WindowFeatures featureId) => true;

		/// <summary>The user allows every permission asked for.</summary>
		public void RequestPermissions(string[] permissions, int requestCode)
		{
			foreach (var p in permissions) AndroidHost.GrantedPermissions.Add(p);
			AndroidHost.Post(() => OnRequestPermissionsResult(requestCode, permissions,
				permissions.Select(_ => Android.Content.PM.Permission.Granted).ToArray()));
		}

		public void Finish()
		{
			if (IsFinishing) return;
			IsFinishing = true;
			AndroidHost.Post(PerformDestroy);
		}

		internal void PerformCreate() { OnCreate(null); OnStart(); OnPostCreate(null); PerformResume(); }

		internal void PerformResume()
		{
			if (resumed || IsFinishing) return;
			resumed = true;
			OnResume();
			DispatchFragments(1);
		}

		public bool IsResumed => resumed;

		internal void PerformPause()
		{
			if (!resumed) return;
			resumed = false;
			DispatchFragments(0);
			OnPause();
		}

		internal void PerformDestroy()
		{
			if (IsDestroyed) return;
			PerformPause();
			OnStop();
			DispatchFragments(-1);
			OnDestroy();
			IsDestroyed = true;
			AndroidHost.Dialogs.RemoveAll(d => d.Context == this);
			AndroidHost.Activities.Remove(this);
			AndroidHost.Top?.PerformResume();
		}

		/// <summary>1 resume, 0 pause, -1 destroy the activity's fragments.</summary>
		internal virtual void DispatchFragments(int state) { }
		public override string ToString() => GetType().Name;
	}

	public class Service : Context
	{
		public virtual void OnCreate() { }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ActivityAttribute : Attribute
	{
		public string Label { get; set; }
		public string Theme { get; set; }
		public string Icon { get; set; }
		public bool NoHistory { get; set; }
		public bool Immersive { get; set; }
		public bool MainLauncher { get; set; }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ApplicationAttribute : Attribute { }

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ServiceAttribute : Attribute
	{
		public string Permission { get; set; }
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class IntentFilterAttribute : Attribute
	{
		public IntentFilterAttribute(string[] actions) { Actions = actions; }
		public string[] Actions { get; }
		public string[] Categories { get; set; }
		public string[] DataSchemes { get; set; }
		public string[] DataPaths { get; set; }
	}

	/// <summary>A dialog on screen is listed in AndroidHost.Dialogs until dismissed.</summary>
	public class Dialog : Java.Lang.Object
	{
		public Dialog(Context context) { Context = context; }
		public Context Context { get; }
		public bool IsShowing { get; private set; }
		public event EventHandler CancelEvent;

		public void Show()
		{
			// Here a finished or destroyed activity gives InvalidOperationException, where Android
			// throws WindowManager.BadTokenException with this message.
			if (Context is Activity a && (a.IsFinishing || a.IsDestroyed))
				throw new InvalidOperationException("Unable to add window -- token is not valid; is your activity running?");
			IsShowing = true;
			AndroidHost.Dialogs.Add(this);
		}

		public void Dismiss() { IsShowing = false; AndroidHost.Dialogs.Remove(this); }

		/// <summary>Back key or a touch outside the dialog.</summary>
		public void Cancel() { Dismiss(); CancelEvent?.Invoke(this, EventArgs.Empty); }
	}

	public class AlertDialog : Dialog
	{
		public const int ButtonPositive = -1, ButtonNegative = -2, ButtonNeutral = -3;
		readonly List<(int Which, string Text, EventHandler<DialogClickEventArgs> Handler)> buttons;

		AlertDialog(Builder b) : base(b.Context)
		{
			Title = b.Title;
			Message = b.Message;
			buttons = b.Buttons.OrderBy(x => -x.Which).ToList();
		}

		public string Title { get; }
		public string Message { get; }
		public IEnumerable<string> ButtonTexts => buttons.Select(b => b.Text);

		/// <summary>Host: press the button with this text (any case); false if there is none.</summary>
		public bool Press(string text)
		{
			var b = buttons.FirstOrDefault(x => string.Equals(x.Text, text, StringComparison.OrdinalIgnoreCase));
			if (b.Text != null) { Dismiss(); b.Handler?.Invoke(this, new DialogClickEventArgs(b.Which)); }
			return b.Text != null;
		}

		public class Builder
		{
			internal readonly List<(int Which, string Text, EventHandler<DialogClickEventArgs> Handler)> Buttons = new List<(int, string, EventHandler<DialogClickEventArgs>)>();
			internal Context Context;
			internal string Title, Message;

			/// <summary>
			/// The theme id is ignored here; on Android it styles the dialog.
			/// </summary>
			public Builder(Context context, int themeResId) { Context = context; }
			public Builder SetTitle(string title) { Title = title; return this; }
			public Builder SetMessage(string message) { Message = message; return this; }
			public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) => Button(ButtonPositive, text, handler);
			public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) => Button(ButtonNegative, text, handler);
			public Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler) => Button(ButtonNeutral, text, handler);
			public AlertDialog Create() => new AlertDialog(this);

			Builder Button(int which, string text, EventHandler<DialogClickEventArgs> handler) { Buttons.RemoveAll(b => b.Which == which); Buttons.Add((which, text, handler)); return this; }
		}
	}

	[Flags]
	public enum PendingIntentFlags { OneShot = 0x40000000 }

	public class PendingIntent : Java.Lang.Object
	{
		public Intent Intent { get; private set; }
		/// <summary>
		/// Context, request code and flags are ignored, and every call makes a new object, so
		/// OneShot has no effect and Send works any number of times. On Android a OneShot intent
		/// can be sent only once.
		/// </summary>
		public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags)
			=> new PendingIntent { Intent = intent };
		public void Send() => AndroidHost.StartActivity(Intent);
	}

	public enum NotificationImportance { Low = 2, Max = 5 }
	public enum NotificationVisibility { Secret = -1, Private = 0, Public = 1 }

	public class Notification : Java.Lang.Object
	{
		public int Id { get; internal set; }
		public string Title { get; internal set; }
		public string Text { get; internal set; }
		public string BigText { get; internal set; }
		public string SummaryText { get; internal set; }
		public string ChannelId { get; internal set; }
		public int SmallIcon { get; internal set; }
		public bool AutoCancel { get; internal set; }
		public PendingIntent ContentIntent { get; internal set; }
		public override string ToString() => $"[{Id}] {Title}: {Text}";
	}

	public class NotificationChannel : Java.Lang.Object
	{
		public NotificationChannel(string id, string name, NotificationImportance importance) { Id = id; Name = name; Importance = importance; }
		public string Id { get; }
		public string Name { get; }
		public NotificationImportance Importance { get; }
		public int LightColor { get; set; }
		public NotificationVisibility LockscreenVisibility { get; set; }
		public bool ShouldShowLights { get; private set; }
		public bool ShouldVibrate { get; private set; }
		public long[] VibrationPattern { get; private set; }
		public void EnableLights(bool lights) => ShouldShowLights = lights;
		public void EnableVibration(bool vibration) => ShouldVibrate = vibration;
		public void SetVibrationPattern(long[] pattern) { VibrationPattern = pattern; ShouldVibrate = pattern != null; }
	}

	/// <summary>Shown notifications are kept in AndroidHost.Notifications; a new one replaces one of the same id.</summary>
	public class NotificationManager : Java.Lang.Object
	{
		static readonly Dictionary<string, NotificationChannel> channels = new Dictionary<string, NotificationChannel>();

		public IList<NotificationChannel> NotificationChannels { get { lock (channels) return channels.Values.ToList(); } }
		public NotificationChannel GetNotificationChannel(string channelId) { lock (channels) return channels.TryGetValue(channelId, out var c) ? c : null; }
		/// <summary>
		/// A second channel with an existing id changes nothing here, whereas Android updates the
		/// existing channel's name and description from it.
		/// </summary>
		public void CreateNotificationChannel(NotificationChannel channel) { lock (channels) if (!channels.ContainsKey(channel.Id)) channels[channel.Id] = channel; }

		public void Notify(int id, Notification notification)
		{
			// From Android 8 a notification whose channel does not exist is dropped.
			if (Build.VERSION.SdkInt >= BuildVersionCodes.O && GetNotificationChannel(notification.ChannelId ?? "") == null) return;
			notification.Id = id;
			lock (AndroidHost.Notifications) { AndroidHost.Notifications.RemoveAll(n => n.Id == id); AndroidHost.Notifications.Add(notification); }
		}
	}
}

namespace Android.App.Job
{
	public class JobInfo : Java.Lang.Object
	{
		public int Id { get; private set; }
		public ComponentName Service { get; private set; }
		public long IntervalMillis { get; private set; }
		public bool IsPeriodic => IntervalMillis > 0;
		public bool IsPersisted { get; private set; }

		public class Builder
		{
			readonly JobInfo job = new JobInfo();
			public Builder(int jobId, ComponentName jobService) { job.Id = jobId; job.Service = jobService; }
			/// <summary>
			/// Any interval is kept as given, while Android raises a periodic interval below 15
			/// minutes to that minimum.
			/// </summary>
			public Builder SetPeriodic(long intervalMillis) { job.IntervalMillis = intervalMillis; return this; }
			public Builder SetPersisted(bool isPersisted) { job.IsPersisted = isPersisted; return this; }
			public JobInfo Build() => job;
		}
	}

	/// <summary>Scheduled jobs are kept in AndroidHost.Jobs; the host runs them with AndroidHost.RunJobs.</summary>
	public class JobScheduler : Java.Lang.Object
	{
		public const int ResultFailure = 0, ResultSuccess = 1;

		public int Schedule(JobInfo job)
		{
			lock (AndroidHost.Jobs) { AndroidHost.Jobs.RemoveAll(j => j.Id == job.Id); AndroidHost.Jobs.Add(job); }
			// Always returns ResultSuccess here; Android can refuse a job and return
			// ResultFailure.
			return ResultSuccess;
		}
	}

	public class JobParameters : Java.Lang.Object
	{
		public JobParameters(int jobId) { JobId = jobId; }
		public int JobId { get; }
	}

	public abstract class JobService : Service
	{
		public abstract bool OnStartJob(JobParameters @params);
		public abstract bool OnStopJob(JobParameters @params);
	}
}
