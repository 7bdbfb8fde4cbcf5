// Stand-in for MvvmCross 6's data binding on Android (MvvmCross.Binding.BindingContext,
// MvvmCross.Platforms.Android.Binding.*, the Visibility plugin's converters): binding contexts, the fluent
// CreateBindingSet ... Apply(), and BindingInflate applying layout "local:MvxBind" attributes
// ("Target Source[, Converter=Name][, ConverterParameter=X][, CommandParameter=Y]" joined by ";").
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Windows.Input;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Converters;

namespace MvvmCross.Binding.BindingContext
{
	public interface IMvxBindingContext
	{
		object DataContext { get; set; }
	}

	public interface IMvxBindingContextOwner
	{
		IMvxBindingContext BindingContext { get; set; }
	}

	/// <summary>Holds the bindings of one view (or list row); a new DataContext is given to each of them.</summary>
	public class MvxBindingContext : IMvxBindingContext, IDisposable
	{
		readonly List<MvxBinding> bindings = new List<MvxBinding>();
		object dataContext;

		public object DataContext
		{
			get => dataContext;
			set
			{
				dataContext = value;
				foreach (var b in bindings.ToList()) b.SetSource(value);
			}
		}

		internal void Add(MvxBinding binding)
		{
			bindings.Add(binding);
			binding.SetSource(dataContext);
		}

		public void ClearAllBindings()
		{
			foreach (var b in bindings) b.Dispose();
			bindings.Clear();
		}

		public void Dispose() => ClearAllBindings();
	}

	public class MvxTaskBasedBindingContext : MvxBindingContext { }

	public static class MvxBindingContextOwnerExtensions
	{
		public static MvxFluentBindingDescriptionSet<TOwningTarget, TSource> CreateBindingSet<TOwningTarget, TSource>(this TOwningTarget self)
			where TOwningTarget : class, IMvxBindingContextOwner
			=> new MvxFluentBindingDescriptionSet<TOwningTarget, TSource>(self);

		internal static MvxBindingContext Context(this IMvxBindingContextOwner owner)
			=> (MvxBindingContext)(owner.BindingContext ??= new MvxBindingContext());
	}

	public class MvxFluentBindingDescriptionSet<TOwningTarget, TSource> where TOwningTarget : class, IMvxBindingContextOwner
	{
		readonly TOwningTarget owner;
		readonly List<Func<MvxBinding>> descriptions = new List<Func<MvxBinding>>();
		internal MvxFluentBindingDescriptionSet(TOwningTarget owner) { this.owner = owner; }

		public MvxFluentBindingDescription<TChildTarget, TSource> Bind<TChildTarget>(TChildTarget childTarget) where TChildTarget : class
		{
			var d = new MvxFluentBindingDescription<TChildTarget, TSource>(childTarget);
			descriptions.Add(d.Create);
			return d;
		}

		public void Apply()
		{
			foreach (var d in descriptions) owner.Context().Add(d());
		}
	}

	public class MvxFluentBindingDescription<TTarget, TSource> where TTarget : class
	{
		readonly TTarget target;
		string targetName, sourcePath = ".", converter;
		object converterParameter;
		internal MvxFluentBindingDescription(TTarget target) { this.target = target; }

		/// <summary>
		/// When For is never called, targetName stays null and no default target is picked;
		/// MvvmCross falls back to the view type's default binding property, such as Text on a
		/// TextView.
		/// </summary>
		public MvxFluentBindingDescription<TTarget, TSource> For(Expression<Func<TTarget, object>> targetProperty) { targetName = MvxBinding.PathOf(targetProperty.Body); return this; }
		public MvxFluentBindingDescription<TTarget, TSource> To(Expression<Func<TSource, object>> sourceProperty) { sourcePath = MvxBinding.PathOf(sourceProperty.Body); return this; }

		public MvxFluentBindingDescription<TTarget, TSource> WithConversion(string converterName, object converterParameter = null)
		{
			converter = converterName;
			this.converterParameter = converterParameter;
			return this;
		}

		internal MvxBinding Create() => new MvxBinding(target, targetName, sourcePath, converter, converterParameter, null);
	}

	/// <summary>
	/// A target event (Click...) runs the source ICommand; a target property gets the source value, converted; a view's
	/// own change of it (typed text, a toggled check box) goes back to the source when no converter is in between.
	/// Source changes off the UI thread are posted to it.
	/// </summary>
	internal class MvxBinding : IDisposable
	{
		readonly object target;
		readonly string targetName, path;
		readonly IMvxValueConverter converter;
		readonly object converterParameter, commandParameter;
		readonly EventInfo evt;
		readonly Delegate handler;
		readonly PropertyInfo property;
		object source;
		ICommand command;
		bool updating;

		public MvxBinding(object target, string targetName, string path, string converterName, object converterParameter, object commandParameter)
		{
			this.target = target;
			this.targetName = targetName;
			this.path = path;
			this.converterParameter = converterParameter;
			this.commandParameter = commandParameter;
			if (converterName != null && (converter = MvvmCross.Platforms.Android.Binding.MvxValueConverters.Find(converterName)) == null)
				Console.Error.WriteLine($"MvxBind: no converter named {converterName}");
			var type = target.GetType();
			evt = type.GetEvent(targetName);
			if (evt != null)
			{
				handler = Delegate.CreateDelegate(evt.EventHandlerType, this, typeof(MvxBinding).GetMethod(nameof(Fire), BindingFlags.NonPublic | BindingFlags.Instance));
				evt.AddEventHandler(target, handler);
				return;
			}
			property = type.GetProperty(targetName);
			if (property == null) Console.Error.WriteLine($"MvxBind: {type.Name} has no {targetName}");
			else if (target is View view) view.ValueChanged += OnTargetChanged;
		}

		void Fire(object sender, EventArgs e)
		{
			if (command != null && command.CanExecute(commandParameter)) command.Execute(commandParameter);
		}

		public void SetSource(object dataContext)
		{
			if (source is INotifyPropertyChanged old) old.PropertyChanged -= OnSourceChanged;
			source = dataContext;
			if (source is INotifyPropertyChanged now) now.PropertyChanged += OnSourceChanged;
			Update();
		}

		void OnSourceChanged(object sender, PropertyChangedEventArgs e)
		{
			// Only a change of the path's first segment on the root source is heard; MvvmCross
			// also follows PropertyChanged on each nested object along a dotted path.
			if (!string.IsNullOrEmpty(e.PropertyName) && e.PropertyName != path.Split('.')[0]) return;
			if (AndroidHost.IsUiThread) Update();
			else AndroidHost.Post(Update);
		}

		void Update()
		{
			var value = Read(source, path);
			var targetType = property?.PropertyType ?? typeof(object);
			if (converter != null) value = converter.Convert(value, targetType, converterParameter, CultureInfo.CurrentUICulture);
			if (evt != null) { command = value as ICommand; return; }
			if (property?.CanWrite != true) return;
			updating = true;
			try { property.SetValue(target, Coerce(value, targetType)); }
			finally { updating = false; }
		}

		void OnTargetChanged(object sender, string name)
		{
			// With a converter in between, a change made in the view never reaches the source
			// here; MvvmCross calls the converter's ConvertBack for a two-way binding instead.
			if (updating || name != targetName || converter != null || source == null || path == ".") return;
			var owner = Read(source, path.Contains('.') ? path.Substring(0, path.LastIndexOf('.')) : ".");
			var p = owner?.GetType().GetProperty(path.Split('.').Last());
			if (p == null || !p.CanWrite) return;
			try { p.SetValue(owner, Coerce(property.GetValue(target), p.PropertyType)); }
			catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is OverflowException) { }
		}

		/// <summary>
		/// Path steps are plain property names split on dots; an indexer step such as Items[0],
		/// which MvvmCross binding paths allow, finds no property here and gives null.
		/// </summary>
		static object Read(object obj, string path)
		{
			if (path == ".") return obj;
			foreach (var name in path.Split('.'))
				obj = obj?.GetType().GetProperty(name)?.GetValue(obj);
			return obj;
		}

		static object Coerce(object value, Type type)
		{
			var t = Nullable.GetUnderlyingType(type) ?? type;
			if (value == null || type.IsInstanceOfType(value)) return value ?? (type.IsValueType && t == type ? Activator.CreateInstance(type) : null);
			if (t == typeof(string)) return value.ToString();
			if (t.IsEnum) return Enum.Parse(t, value.ToString(), true);
			return System.Convert.ChangeType(value, t, CultureInfo.CurrentCulture);
		}

		internal static string PathOf(Expression e)
		{
			if (e is UnaryExpression u) e = u.Operand;
			var names = new List<string>();
			for (var m = e as MemberExpression; m != null; m = m.Expression as MemberExpression) names.Insert(0, m.Member.Name);
			return names.Count == 0 ? "." : string.Join(".", names);
		}

		public void Dispose()
		{
			if (source is INotifyPropertyChanged old) old.PropertyChanged -= OnSourceChanged;
			source = null;
			if (evt != null) evt.RemoveEventHandler(target, handler);
			if (property != null && target is View view) view.ValueChanged -= OnTargetChanged;
		}

		/// <summary>Parses one MvxBind attribute and binds each view target to the context.</summary>
		internal static void Apply(View view, string bindText, MvxBindingContext context)
		{
			foreach (var part in bindText.Split(';').Select(p => p.Trim()).Where(p => p.Length > 0))
			{
				var space = part.IndexOfAny(new[] { ' ', '\t', '\n', '\r' });
				var targetName = space < 0 ? part : part.Substring(0, space);
				var items = (space < 0 ? "" : part.Substring(space)).Split(',').Select(x => x.Trim()).ToList();
				var sourcePath = items[0].Length == 0 || items[0].Contains('=') ? "." : items[0];
				// Only Converter, ConverterParameter and CommandParameter are read from these
				// options; other parts of MvvmCross's binding syntax, such as Mode or
				// FallbackValue, are ignored.
				var options = items.Where(x => x.Contains('=')).Select(x => x.Split(new[] { '=' }, 2))
					.ToDictionary(x => x[0].Trim(), x => x[1].Trim().Trim('\'', '"'));
				options.TryGetValue("Converter", out var conv);
				options.TryGetValue("ConverterParameter", out var convParam);
				options.TryGetValue("CommandParameter", out var cmdParam);
				context.Add(new MvxBinding(view, targetName, sourcePath, conv, convParam, cmdParam));
			}
		}
	}
}

namespace MvvmCross.Platforms.Android.Binding
{
	/// <summary>Named value converters: a class's name without a leading "Mvx" and a trailing "ValueConverter"/"Converter".</summary>
	public static class MvxValueConverters
	{
		static readonly Dictionary<string, IMvxValueConverter> byName = new Dictionary<string, IMvxValueConverter>();

		public static void Register(string name, IMvxValueConverter converter) { lock (byName) byName[name] = converter; }
		public static IMvxValueConverter Find(string name) { lock (byName) return byName.TryGetValue(name, out var c) ? c : null; }

		public static void RegisterFrom(IEnumerable<Assembly> assemblies)
		{
			foreach (var t in assemblies.Distinct().SelectMany(a => a.GetTypes())
				.Where(t => typeof(IMvxValueConverter).IsAssignableFrom(t) && !t.IsAbstract && !t.ContainsGenericParameters && t.GetConstructor(Type.EmptyTypes) != null))
			{
				var name = t.Name.StartsWith("Mvx") ? t.Name.Substring(3) : t.Name;
				foreach (var suffix in new[] { "ValueConverter", "Converter" })
					if (name.EndsWith(suffix)) { name = name.Substring(0, name.Length - suffix.Length); break; }
				Register(name, (IMvxValueConverter)Activator.CreateInstance(t));
			}
		}
	}

	internal static class MvxBindingInflater
	{
		/// <summary>Inflates a layout and binds its views' MvxBind attributes to the context (rows of lists bind themselves).</summary>
		internal static View Inflate(Context context, int layoutId, ViewGroup parent, MvxBindingContext bindings)
		{
			var root = LayoutInflater.From(context).Inflate(layoutId, null, false);
			var bound = new List<View>();
			void Walk(View v)
			{
				if (v.Attributes.ContainsKey("MvxBind")) bound.Add(v);
				if (v is ViewGroup g) for (int i = 0; i < g.ChildCount; i++) Walk(g.GetChildAt(i));
			}
			Walk(root);
			foreach (var v in bound) MvxBinding.Apply(v, v.Attributes["MvxBind"], bindings);
			if (parent == null) return root;
			parent.AddView(root);
			return parent;
		}
	}
}

namespace MvvmCross.Platforms.Android.Binding.BindingContext
{
	public static class MvxAndroidBindingContextOwnerExtensions
	{
		/// <summary>Inflates the layout for an activity or fragment and binds it to the owner's DataContext.</summary>
		public static View BindingInflate(this IMvxBindingContextOwner owner, int resourceId, ViewGroup viewGroup)
		{
			var context = owner as Context ?? (owner as global::Android.Support.V4.App.Fragment)?.Activity ?? Application.Context;
			return MvvmCross.Platforms.Android.Binding.MvxBindingInflater.Inflate(context, resourceId, viewGroup, owner.Context());
		}
	}
}

namespace MvvmCross.Platforms.Android.Binding.Views { internal class Anchor { } }

namespace MvvmCross.Plugin.Visibility
{
	/// <summary>"Visibility": a true value (true, non-zero, non-empty, non-null) is Visible, else Gone.</summary>
	public class MvxVisibilityValueConverter : IMvxValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
			=> value is bool b ? (b ? ViewStates.Visible : ViewStates.Gone)
			: value is int i ? (i != 0 ? ViewStates.Visible : ViewStates.Gone)
			: (value as string)?.Length == 0 || value == null ? ViewStates.Gone : ViewStates.Visible;
	}
}
