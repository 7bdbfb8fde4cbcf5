// Stand-in for the Xamarin.Android Support libraries (Android.Support.V4.App/Content/Widget,
// Android.Support.V7.App/Widget, Android.Support.Design): fragments and their manager, RecyclerView that
// makes one row per adapter item, bottom navigation read from Resources/menu, swipe-refresh, notification
// builder and resource lookups.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Android.Support.V4.App
{
	public class Fragment : Java.Lang.Object
	{
		FragmentManager child;
		internal bool Resumed;

		public FragmentActivity Activity { get; internal set; }
		public View View { get; internal set; }
		public FragmentManager FragmentManager { get; internal set; }
		public FragmentManager ChildFragmentManager => child ??= new FragmentManager(() => Activity, () => View);

		public virtual void OnCreate(Bundle savedInstanceState) { }
		public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;
		public virtual void OnViewCreated(View view, Bundle savedInstanceState) { }
		public virtual void OnStart() { }
		public virtual void OnResume() { }
		public virtual void OnPause() { }
		public virtual void OnStop() { }
		public virtual void OnDestroyView() { }
		public virtual void OnDestroy() { }
		public void StartActivity(Intent intent) => Activity.StartActivity(intent);

		internal void Dispatch(int state)
		{
			if (state == 1 && !Resumed) { Resumed = true; OnResume(); }
			child?.Dispatch(state);
			if (state <= 0 && Resumed) { Resumed = false; OnPause(); }
			if (state < 0) FragmentManager.Remove(this);
		}
	}

	/// <summary>Fragments put into container views of the activity (or of the parent fragment's view).</summary>
	public class FragmentManager : Java.Lang.Object
	{
		readonly Func<FragmentActivity> host;
		readonly Func<View> root;
		readonly List<(int Container, Fragment Fragment)> added = new List<(int, Fragment)>();

		internal FragmentManager(Func<FragmentActivity> host, Func<View> root) { this.host = host; this.root = root; }
		FragmentActivity activity => host();

		public FragmentTransaction BeginTransaction() => new FragmentTransaction(this);

		internal void Add(int containerId, Fragment f)
		{
			var container = root()?.FindViewById(containerId) as ViewGroup
				?? throw new ArgumentException("No view found for id " + AndroidHost.IdName(containerId) + " for fragment " + f.GetType().Name);
			f.Activity = activity;
			f.FragmentManager = this;
			added.Add((containerId, f));
			f.OnCreate(null);
			f.View = f.OnCreateView(LayoutInflater.From(activity), container, null);
			if (f.View != null) { container.AddView(f.View); f.OnViewCreated(f.View, null); }
			f.OnStart();
			if (activity.IsResumed) f.Dispatch(1);
		}

		internal void Remove(Fragment f)
		{
			if (added.RemoveAll(x => x.Fragment == f) == 0) return;
			f.Dispatch(0);
			f.ChildFragmentManager.Dispatch(-1);
			f.OnStop();
			f.OnDestroyView();
			f.View?.Parent?.RemoveView(f.View);
			f.OnDestroy();
			f.FragmentManager = null;
		}

		internal void Replace(int containerId, Fragment f)
		{
			foreach (var x in added.Where(x => x.Container == containerId).ToList()) Remove(x.Fragment);
			Add(containerId, f);
		}

		internal void Dispatch(int state) => added.ToList().ForEach(x => x.Fragment.Dispatch(state));

		internal bool Destroyed => activity == null || activity.IsDestroyed;
	}

	/// <summary>Committed transactions run on the UI loop, after what is already queued.</summary>
	public class FragmentTransaction : Java.Lang.Object
	{
		readonly FragmentManager manager;
		readonly List<Action> ops = new List<Action>();
		internal FragmentTransaction(FragmentManager manager) { this.manager = manager; }

		public FragmentTransaction Replace(int containerViewId, Fragment fragment) { ops.Add(() => manager.Replace(containerViewId, fragment)); return this; }
		public FragmentTransaction Remove(Fragment fragment) { ops.Add(() => manager.Remove(fragment)); return this; }

		public int Commit()
		{
			var run = ops.ToList();
			AndroidHost.Post(() => { if (!manager.Destroyed) run.ForEach(op => op()); });
			// Always 0 here. The support library returns the back stack entry id, or a negative
			// number when the transaction was not added to the back stack.
			return 0;
		}
	}

	public class FragmentActivity : Android.App.Activity
	{
		public FragmentActivity() { SupportFragmentManager = new FragmentManager(() => this, () => ContentView); }
		public FragmentManager SupportFragmentManager { get; }
		internal override void DispatchFragments(int state) => SupportFragmentManager.Dispatch(state);
	}

	public class NotificationCompat
	{
		public abstract class Style { }

		public class BigTextStyle : Style
		{
			internal string Text, Summary;
			public BigTextStyle BigText(string cs) { Text = cs; return this; }
			public BigTextStyle SetSummaryText(string cs) { Summary = cs; return this; }
		}

		public class Builder
		{
			readonly Notification n = new Notification();
			public Builder(Context context) { }
			public Builder SetContentTitle(string title) { n.Title = title; return this; }
			public Builder SetContentText(string text) { n.Text = text; return this; }
			public Builder SetAutoCancel(bool autoCancel) { n.AutoCancel = autoCancel; return this; }
			public Builder SetSmallIcon(int icon) { n.SmallIcon = icon; return this; }
			public Builder SetChannelId(string channelId) { n.ChannelId = channelId; return this; }
			public Builder SetContentIntent(PendingIntent intent) { n.ContentIntent = intent; return this; }

			public Builder SetStyle(Style style)
			{
				if (style is BigTextStyle b) { n.BigText = b.Text; n.SummaryText = b.Summary; }
				return this;
			}

			/// <summary>
			/// Returns the builder's single Notification each time, so a second Build gives the
			/// same object and later setter calls change notifications already built. The support
			/// library builds a new Notification on each call.
			/// </summary>
			public Notification Build() => n;
		}
	}
}

namespace Android.Support.V7.App
{
	public class AppCompatActivity : Android.Support.V4.App.FragmentActivity
	{
		/// <summary>
		/// Always returns true and changes nothing on the window, unlike AppCompatActivity, which
		/// requests the feature and reports whether it is supported.
		/// </summary>
		public bool SupportRequestWindowFeature(int featureId) => true;
	}
}

namespace Android.Support.V4.Content
{
	public static class ContextCompat
	{
		/// <summary>From &lt;color name="..."&gt; in Resources/values.</summary>
		public static int GetColor(Context context, int id) => Graphics.Color.ParseColor(AndroidHost.ResourceValue("color", id)).ToArgb();

		public static Drawable GetDrawable(Context context, int id)
			=> AndroidHost.ResourceName("Drawable", id) != null ? new Drawable() : throw new Android.Content.Res.Resources.NotFoundException("Resource ID #0x" + id.ToString("x"));
	}

	public class FileProvider : Java.Lang.Object { }
}

namespace Android.Support.V4.Widget
{
	public class SwipeRefreshLayout : ViewGroup
	{
		public SwipeRefreshLayout(Context context) : base(context) { }
		public bool Refreshing { get; set; }
		public int DistanceToTriggerSync { get; private set; }
		public event EventHandler Refresh;
		public void SetDistanceToTriggerSync(int distance) => DistanceToTriggerSync = distance;

		/// <summary>Host: the user pulls the list down.</summary>
		public void PerformRefresh() { Refreshing = true; Refresh?.Invoke(this, EventArgs.Empty); }
	}
}

namespace Android.Support.V7.Widget
{
	/// <summary>Rows exist as child views: one holder per item is made and bound on SetAdapter and NotifyDataSetChanged.</summary>
	public class RecyclerView : ViewGroup
	{
		Adapter adapter;
		readonly ItemAnimator animator = new DefaultItemAnimator();
		public RecyclerView(Context context) : base(context) { }

		public LayoutManager Layout { get; private set; }
		public Adapter GetAdapter() => adapter;
		public ItemAnimator GetItemAnimator() => animator;
		public void SetLayoutManager(LayoutManager layout) => Layout = layout;

		public void SetAdapter(Adapter newAdapter)
		{
			(adapter = newAdapter).Recycler = this;
			Rebuild();
		}

		void Rebuild()
		{
			RemoveAllViews();
			for (int i = 0; i < adapter.ItemCount; i++)
			{
				// viewType is always 0 here, where RecyclerView would pass the adapter's view type
				// for the item's position, and no holder is ever reused.
				var holder = adapter.OnCreateViewHolder(this, 0);
				adapter.OnBindViewHolder(holder, i);
				AddView(holder.ItemView);
			}
		}

		public abstract class Adapter : Java.Lang.Object
		{
			internal RecyclerView Recycler;
			public abstract int ItemCount { get; }
			public abstract void OnBindViewHolder(ViewHolder holder, int position);
			public abstract ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType);
			public void NotifyDataSetChanged() => Recycler?.Rebuild();
		}

		public abstract class ViewHolder : Java.Lang.Object
		{
			protected ViewHolder(View itemView) { ItemView = itemView; }
			public View ItemView { get; }
		}

		public abstract class LayoutManager : Java.Lang.Object { }
		public abstract class ItemAnimator : Java.Lang.Object { }
	}

	public class LinearLayoutManager : RecyclerView.LayoutManager { public LinearLayoutManager(Context context) { } }

	public class GridLayoutManager : LinearLayoutManager
	{
		public GridLayoutManager(Context context, int spanCount) : base(context) { SpanCount = spanCount; }
		public int SpanCount { get; }
	}

	public abstract class SimpleItemAnimator : RecyclerView.ItemAnimator { public bool SupportsChangeAnimations { get; set; } }
	public class DefaultItemAnimator : SimpleItemAnimator { }
	public class SwitchCompat : CompoundButton { public SwitchCompat(Context context) : base(context) { } }
}

namespace Android.Support.Design.Internal
{
	public class BottomNavigationMenuView : ViewGroup
	{
#pragma warning disable CS0414
		bool mShiftingMode = true;
#pragma warning restore CS0414
		public BottomNavigationMenuView(Context context) : base(context) { }
		/// <summary>
		/// Does nothing in this stub; the real menu view refreshes its item views from the menu.
		/// </summary>
		public void UpdateMenuView() { }
	}

	/// <summary>One tab; its view id is the menu item's id, so the host can tap it by id.</summary>
	public class BottomNavigationItemView : FrameLayout
	{
		public BottomNavigationItemView(Context context) : base(context) { }
		public IMenuItem ItemData { get; internal set; }
		public bool ShiftingMode { get; private set; }
		public void SetShiftingMode(bool enabled) => ShiftingMode = enabled;
		public override bool Clickable => true;
		public void SetChecked(bool @checked) => ((MenuItem)ItemData).IsChecked = @checked;

		public override bool PerformClick()
		{
			(Parent?.Parent as Design.Widget.BottomNavigationView).SelectedItemId = ItemData.ItemId;
			base.PerformClick();
			return true;
		}
	}
}

namespace Android.Support.Design.Widget
{
	using Android.Support.Design.Internal;

	/// <summary>Its items come from the layout's app:menu="@menu/name" (Resources/menu/name.xml).</summary>
	public class BottomNavigationView : FrameLayout
	{
		readonly BottomNavigationMenuView menuView;

		public BottomNavigationView(Context context) : base(context) { AddView(menuView = new BottomNavigationMenuView(context)); }

		public event EventHandler<NavigationItemSelectedEventArgs> NavigationItemSelected;
		public IEnumerable<IMenuItem> MenuItems => Enumerable.Range(0, menuView.ChildCount).Select(i => ((BottomNavigationItemView)menuView.GetChildAt(i)).ItemData);

		public int SelectedItemId
		{
			// Until an item is tapped or set, no item is checked here and this gives View.NoId;
			// the real view checks its first menu item when it inflates the menu.
			get => MenuItems.FirstOrDefault(m => m.IsChecked)?.ItemId ?? View.NoId;
			set
			{
				var item = MenuItems.FirstOrDefault(m => m.ItemId == value);
				if (item == null) return;
				NavigationItemSelected?.Invoke(this, new NavigationItemSelectedEventArgs(item));
				foreach (MenuItem m in MenuItems) m.IsChecked = m == item;
			}
		}

		protected internal override void OnFinishInflate()
		{
			if (!Attributes.TryGetValue("menu", out var menu)) return;
			var file = Path.Combine(AndroidHost.ResourceDir, "menu", menu.Split('/').Last() + ".xml");
			foreach (var e in XDocument.Load(file).Root.Elements().Where(x => x.Name.LocalName == "item"))
			{
				string A(string n) => e.Attributes().FirstOrDefault(a => a.Name.LocalName == n)?.Value;
				var item = new MenuItem { ItemId = AndroidHost.ResourceId("Id", A("id").Split('/').Last()), Title = A("title") };
				menuView.AddView(new BottomNavigationItemView(Context) { Id = item.ItemId, ItemData = item });
			}
		}

		public class NavigationItemSelectedEventArgs : EventArgs
		{
			public NavigationItemSelectedEventArgs(IMenuItem item) { Item = item; }
			public IMenuItem Item { get; }
		}
	}
}

// Namespaces the app imports without naming a type from them.
namespace Android.Support.V4.Text { internal class Anchor { } }
namespace Android.Support.V7.Content.Res { internal class Anchor { } }
namespace Android.Support.V7.Widget.Helper { internal class Anchor { } }
