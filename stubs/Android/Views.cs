// Stand-in for Mono.Android's Android.Views, Android.Text and Android.Animation: views as plain objects
// holding state (nothing is drawn), view groups, the layout inflater reading the app's layout XML, menus,
// windows and key events. Events fire only when the host program acts (PerformClick, setting Text...).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;

namespace Android.Views
{
	/// <summary>
	/// Views keep only a parent link, a child list and their properties; nothing measures or draws
	/// them, and the inflater builds the tree from the layout XML file on disk rather than from
	/// compiled resources.
	/// </summary>
	public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }
	[Flags] public enum GravityFlags { Center = 17 }
	[Flags] public enum WindowFeatures { NoTitle = 1, ActionModeOverlay = 10 }
	[Flags] public enum SoftInput { AdjustResize = 16 }
	public enum Keycode { Back = 4 }
	public enum KeyEventActions { Down = 0, Up = 1 }

	public class KeyEvent : Java.Lang.Object
	{
		public KeyEvent(KeyEventActions action, Keycode code) { Action = action; KeyCode = code; }
		public KeyEventActions Action { get; }
		public Keycode KeyCode { get; }
	}

	public class Window : Java.Lang.Object
	{
		public SoftInput SoftInputMode { get; private set; }
		public void SetSoftInputMode(SoftInput mode) => SoftInputMode = mode;
	}

	public interface IMenuItem
	{
		int ItemId { get; }
		string Title { get; }
		bool IsChecked { get; }
	}

	internal class MenuItem : Java.Lang.Object, IMenuItem
	{
		public int ItemId { get; set; }
		public string Title { get; set; }
		public bool IsChecked { get; set; }
	}

	public class View : Java.Lang.Object
	{
		public const int NoId = -1;
		static readonly IDictionary<string, string> noAttributes = new Dictionary<string, string>();

		public View(Context context) { Context = context; }

		public Context Context { get; }
		public int Id { get; set; } = NoId;
		public ViewGroup Parent { get; internal set; }
		public ViewStates Visibility { get; set; }
		public Drawable Background { get; set; }
		public string ContentDescription { get; set; }
		public ViewGroup.LayoutParams LayoutParameters { get; set; }
		public int MinimumWidth { get; private set; }
		public int ScrollY { get; set; }
		/// <summary>Its layout element's attributes by local name (id, text, MvxBind...).</summary>
		public IDictionary<string, string> Attributes { get; internal set; } = noAttributes;

		public event EventHandler Click;
		public event EventHandler LongClick;
		/// <summary>Raised with the name of a user-changeable value (Text, Checked, Progress) that changed.</summary>
		public event EventHandler<string> ValueChanged;

		public void SetBackgroundColor(Color color) => Background = new ColorDrawable(color);
		public void SetMinimumWidth(int minWidth) => MinimumWidth = minWidth;

		/// <summary>A tap: true when a click handler ran.</summary>
		public virtual bool PerformClick()
		{
			if (Click == null) return false;
			Click(this, EventArgs.Empty);
			return true;
		}

		public bool PerformLongClick()
		{
			if (LongClick == null) return false;
			LongClick(this, EventArgs.Empty);
			return true;
		}

		/// <summary>Has a click handler (check boxes always); a tap goes to the deepest such view.</summary>
		public virtual bool Clickable => Click != null;
		public T FindViewById<T>(int id) where T : View => FindViewById(id) as T;
		public virtual View FindViewById(int id) => id == Id ? this : null;
		protected internal virtual void OnFinishInflate() { }
		protected void OnValueChanged(string property) => ValueChanged?.Invoke(this, property);
		public override string ToString() => GetType().Name + (Id == NoId ? "" : " #" + AndroidHost.IdName(Id));
	}

	public class ViewGroup : View
	{
		readonly List<View> children = new List<View>();
		public ViewGroup(Context context) : base(context) { }

		public int ChildCount => children.Count;
		public View GetChildAt(int index) => index >= 0 && index < children.Count ? children[index] : null;
		public void AddView(View child) => AddView(child, child.LayoutParameters ?? new LayoutParams(-2, -2));

		public virtual void AddView(View child, LayoutParams @params)
		{
			// Android throws IllegalStateException here; this stub throws
			// InvalidOperationException instead.
			if (child.Parent != null) throw new InvalidOperationException("The specified child already has a parent.");
			child.Parent = this;
			child.LayoutParameters = @params;
			children.Add(child);
		}

		public void RemoveView(View child)
		{
			if (children.Remove(child)) child.Parent = null;
		}

		public void RemoveAllViews()
		{
			foreach (var c in children.ToList()) RemoveView(c);
		}

		public override View FindViewById(int id)
		{
			if (id == Id) return this;
			foreach (var c in children)
			{
				var v = c.FindViewById(id);
				if (v != null) return v;
			}
			return null;
		}

		public class LayoutParams : Java.Lang.Object
		{
			public const int MatchParent = -1, WrapContent = -2;
			public LayoutParams(int width, int height) { Width = width; Height = height; }
			public LayoutParams(LayoutParams source) : this(source.Width, source.Height) { }
			public int Width { get; set; }
			public int Height { get; set; }
		}
	}

	/// <summary>
	/// Reads Resources/layout/&lt;name&gt;.axml (name from the app's Resource.Layout), a view per element: a dotted
	/// name is a view type's full name, a plain one is looked for in Android.Widget, .Webkit, .Views, then among all
	/// view types; unknown ones become a ViewGroup. android:id "@+id/x" is the app's Resource.Id.x.
	/// </summary>
	public class LayoutInflater : Java.Lang.Object
	{
		static Dictionary<string, Type> viewTypes;
		readonly Context context;
		LayoutInflater(Context context) { this.context = context; }

		public static LayoutInflater From(Context context) => new LayoutInflater(context);
		public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

		public View Inflate(int resource, ViewGroup root, bool attachToRoot)
		{
			var view = Create(LoadLayout(resource));
			// When a root is given but attachToRoot is false, Android still gives the view layout
			// params built from the root and the XML's layout attributes; here the view gets none.
			if (root == null || !attachToRoot) return view;
			root.AddView(view);
			return root;
		}

		internal static XElement LoadLayout(int resource)
		{
			var name = AndroidHost.ResourceName("Layout", resource)
				?? throw new Content.Res.Resources.NotFoundException("Resource ID #0x" + resource.ToString("x"));
			var dir = Path.Combine(AndroidHost.ResourceDir, "layout");
			var file = Directory.Exists(dir)
				? Directory.GetFiles(dir).FirstOrDefault(f => string.Equals(Path.GetFileNameWithoutExtension(f), name, StringComparison.OrdinalIgnoreCase))
				: null;
			if (file == null) throw new Content.Res.Resources.NotFoundException("layout/" + name);
			return XDocument.Load(file).Root;
		}

		View Create(XElement e)
		{
			var attrs = e.Attributes().Where(a => !a.IsNamespaceDeclaration).ToDictionary(a => a.Name.LocalName, a => a.Value);
			var view = (View)Activator.CreateInstance(ViewType(e.Name.LocalName), context);
			view.Attributes = attrs;
			// Only these four attributes take effect; Android also applies visibility, sizes and
			// all the others, which this stub keeps only in Attributes.
			foreach (var a in attrs)
			{
				switch (a.Key)
				{
					case "id": view.Id = AndroidHost.ResourceId("Id", a.Value.Split('/').Last()); break;
					case "contentDescription": view.ContentDescription = Text(a.Value); break;
					case "text" when view is Widget.TextView t: t.Text = Text(a.Value); break;
					case "hint" when view is Widget.TextView t: t.Hint = Text(a.Value); break;
				}
			}
			if (view is ViewGroup g)
				foreach (var child in e.Elements())
					g.AddView(Create(child));
			view.OnFinishInflate();
			return view;
		}

		static string Text(string value)
			=> value.StartsWith("@string/") ? AndroidHost.ResourceValue("string", AndroidHost.ResourceId("String", value.Substring(8))) : value;

		static Type ViewType(string name)
		{
			lock (typeof(LayoutInflater))
			{
				if (viewTypes == null)
				{
					viewTypes = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);
					var all = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic)
						.SelectMany(a => { try { return a.GetExportedTypes(); } catch { return Type.EmptyTypes; } })
						.Where(t => typeof(View).IsAssignableFrom(t) && !t.IsAbstract && !t.IsGenericTypeDefinition)
						.OrderBy(t => t.Assembly == typeof(View).Assembly ? 0 : 1).ToList();
					foreach (var t in all) viewTypes[t.FullName.Replace('+', '.')] = t;
					foreach (var ns in new[] { "Android.Widget.", "Android.Webkit.", "Android.Views." })
						foreach (var t in all.Where(t => t.FullName.StartsWith(ns)))
							viewTypes.TryAdd(t.Name, t);
					foreach (var t in all) viewTypes.TryAdd(t.Name, t);
				}
				// An unknown tag becomes a plain ViewGroup here, where Android's inflater throws
				// an InflateException.
				return viewTypes.TryGetValue(name, out var type) || viewTypes.TryGetValue(name.Split('.').Last(), out type) ? type : typeof(ViewGroup);
			}
		}
	}
}

namespace Android.Text
{
	public class TextChangedEventArgs : EventArgs
	{
		public TextChangedEventArgs(string text) { Text = text; }
		public string Text { get; }
	}

	public class AfterTextChangedEventArgs : EventArgs
	{
		public AfterTextChangedEventArgs(string editable) { Editable = editable; }
		public string Editable { get; }
	}
}

namespace Android.Animation
{
	/// <summary>Nothing animates: Start sets the property to its last value at once.</summary>
	public class ObjectAnimator : Java.Lang.Object
	{
		Java.Lang.Object target;
		string property;
		int[] values;

		public static ObjectAnimator OfInt(Java.Lang.Object target, string propertyName, params int[] values)
			=> new ObjectAnimator { target = target, property = propertyName, values = values };

		public long Duration { get; private set; }
		public ObjectAnimator SetDuration(long duration) { Duration = duration; return this; }

		public void Start()
		{
			// Android steps through the values over the duration and logs an error when no setter
			// matches; here the last value is set at once, and a missing property is skipped
			// silently.
			var p = target.GetType().GetProperty(char.ToUpperInvariant(property[0]) + property.Substring(1));
			p?.SetValue(target, values.Last());
		}
	}
}
