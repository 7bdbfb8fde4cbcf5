// Stand-in for MvvmCross 6's Android platform (MvvmCross.Platforms.Android.*, MvvmCross.Droid.Support.V4 /
// V7.AppCompat / V7.RecyclerView): setup and application, the splash screen that runs the app start, the
// presenter that starts the activity showing a view model, the Mvx activities and fragments that hand their
// lifecycle to the view model, and MvxRecyclerView with bound item templates.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Input;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.V7.App;
using Android.Views;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Droid.Support.V4;
using MvvmCross.Droid.Support.V7.AppCompat;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Core;
using MvvmCross.Platforms.Android.Presenters;
using MvvmCross.Presenters;
using MvvmCross.ViewModels;
using Fragment = Android.Support.V4.App.Fragment;

namespace MvvmCross.Platforms.Android.Core
{
	/// <summary>Registers the presenter and the value converters (app, UI and Visibility plugin), creates the app and initializes it.</summary>
	public abstract class MvxAndroidSetup
	{
		protected abstract MvxApplication CreateApp();

		public virtual void Initialize()
		{
			Mvx.IoCProvider.RegisterSingleton<IMvxViewPresenter>(new MvxAndroidViewPresenter());
			var app = CreateApp();
			MvxValueConverters.RegisterFrom(new[] { app.GetType().Assembly, Application.Context.GetType().Assembly, GetType().Assembly, typeof(MvxAndroidSetup).Assembly });
			app.Initialize();
		}
	}

	public static class MvxAndroidSetupSingleton
	{
		static Type setupType;
		static MvxAndroidSetup setup;

		/// <summary>A new application object is a new process: its setup runs again.</summary>
		public static void RegisterSetupType<TSetup>() where TSetup : MvxAndroidSetup, new()
		{
			lock (typeof(MvxAndroidSetupSingleton)) { setupType = typeof(TSetup); setup = null; }
		}

		/// <summary>Runs the registered setup once per process.</summary>
		public static void EnsureInitialized()
		{
			lock (typeof(MvxAndroidSetupSingleton))
			{
				if (setup != null) return;
				setup = (MvxAndroidSetup)Activator.CreateInstance(setupType ?? throw new InvalidOperationException("No MvxAndroidApplication registered a setup"));
				setup.Initialize();
			}
		}
	}
}

namespace MvvmCross.Platforms.Android.Views
{
	public abstract class MvxAndroidApplication<TSetup, TApplication> : Application
		where TSetup : MvxAndroidSetup, new() where TApplication : MvxApplication, new()
	{
		protected MvxAndroidApplication(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
			MvxAndroidSetupSingleton.RegisterSetupType<TSetup>();
		}
	}
}

namespace MvvmCross.Platforms.Android.Presenters
{
	/// <summary>Shows a view model by starting the app's activity whose generic ViewModel type is the requested one.</summary>
	public class MvxAndroidViewPresenter : IMvxViewPresenter
	{
		const string Extra = "MvxViewModelInstance";
		static readonly Dictionary<string, IMvxViewModel> pending = new Dictionary<string, IMvxViewModel>();

		public void Show(MvxViewModelRequest request)
		{
			// Only activity types are searched, so a view model meant for a fragment finds no view
			// here; MvvmCross's Android presenter can also show fragments, through presentation
			// attributes such as MvxFragmentPresentationAttribute.
			var view = AndroidHost.AppTypes<MvxAppCompatActivity>().FirstOrDefault(t => MvxAppCompatActivity.ViewModelTypeOf(t) == request.ViewModelType)
				?? throw new KeyNotFoundException("Could not find view for " + request.ViewModelType);
			var intent = new Intent(Application.Context, view);
			if (request.ViewModelInstance != null)
			{
				var key = Guid.NewGuid().ToString("N");
				lock (pending) pending[key] = request.ViewModelInstance;
				intent.PutExtra(Extra, key);
			}
			Application.Context.StartActivity(intent);
		}

		public bool Close(IMvxViewModel viewModel)
		{
			var view = AndroidHost.Activities.OfType<MvxAppCompatActivity>().LastOrDefault(a => a.ViewModel == viewModel && !a.IsFinishing);
			view?.Finish();
			return view != null;
		}

		internal static IMvxViewModel Take(Intent intent)
		{
			var key = intent?.GetStringExtra(Extra);
			lock (pending)
				return key != null && pending.Remove(key, out var vm) ? vm : null;
		}
	}
}

namespace MvvmCross.Platforms.Android.Presenters.Attributes
{
	[AttributeUsage(AttributeTargets.Class)]
	public class MvxFragmentPresentationAttribute : Attribute
	{
		public Type ViewModelType { get; set; }
	}
}

namespace MvvmCross.Droid.Support.V7.AppCompat
{
	public class MvxAppCompatSetup<TApplication> : MvxAndroidSetup where TApplication : MvxApplication, new()
	{
		protected override MvxApplication CreateApp() => new TApplication();
	}

	public abstract class MvxAppCompatApplication<TSetup, TApplication> : MvvmCross.Platforms.Android.Views.MvxAndroidApplication<TSetup, TApplication>
		where TSetup : MvxAppCompatSetup<TApplication>, new() where TApplication : MvxApplication, new()
	{
		protected MvxAppCompatApplication(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
	}

	/// <summary>Shows its layout, runs the setup, then the app start (which navigates to the first view model).</summary>
	public abstract class MvxSplashScreenAppCompatActivity : AppCompatActivity
	{
		readonly int resourceId;
		protected MvxSplashScreenAppCompatActivity(int resourceId = 0) { this.resourceId = resourceId; }

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);
			if (resourceId != 0) SetContentView(resourceId);
		}

		protected override void OnResume()
		{
			base.OnResume();
			MvxAndroidSetupSingleton.EnsureInitialized();
			Mvx.Resolve<IMvxAppStart>().Start();
		}
	}

	/// <summary>
	/// Gets its view model from the presenter (or loads one when started directly), binds it as DataContext and
	/// calls OnViewModelSet; the view model follows the activity's lifecycle (ViewCreated ... ViewDestroy).
	/// SetContentView(layout) binds the layout's MvxBind attributes.
	/// </summary>
	public abstract class MvxAppCompatActivity : AppCompatActivity, IMvxBindingContextOwner
	{
		IMvxViewModel viewModel;

		public IMvxBindingContext BindingContext { get; set; } = new MvxBindingContext();

		public IMvxViewModel ViewModel
		{
			get => viewModel;
			set
			{
				BindingContext.DataContext = viewModel = value;
				OnViewModelSet();
			}
		}

		protected virtual void OnViewModelSet() { }

		internal static Type ViewModelTypeOf(Type activity)
		{
			for (var t = activity; t != null; t = t.BaseType)
				if (t.IsGenericType && (t.GetGenericTypeDefinition() == typeof(MvxAppCompatActivity<>) || t.GetGenericTypeDefinition() == typeof(MvxFragmentActivity<>)))
					return t.GetGenericArguments()[0];
			return null;
		}

		public override void SetContentView(int layoutResID) => SetContentView(MvvmCross.Platforms.Android.Binding.BindingContext.MvxAndroidBindingContextOwnerExtensions.BindingInflate(this, layoutResID, null));

		protected override void OnCreate(Bundle savedInstanceState)
		{
			MvxAndroidSetupSingleton.EnsureInitialized();
			base.OnCreate(savedInstanceState);
			// The saved instance state is not handed to the loader (null is passed), so a
			// recreated activity gets a fresh view model; MvvmCross passes the saved bundle on so
			// the view model can restore its state.
			ViewModel = MvxAndroidViewPresenter.Take(Intent)
				?? Mvx.Resolve<IMvxViewModelLoader>().LoadViewModel(new MvxViewModelRequest(ViewModelTypeOf(GetType())), null);
			ViewModel.ViewCreated();
		}

		protected override void OnStart() { base.OnStart(); ViewModel?.ViewAppearing(); }
		protected override void OnResume() { base.OnResume(); ViewModel?.ViewAppeared(); }
		protected override void OnPause() { ViewModel?.ViewDisappearing(); base.OnPause(); }
		protected override void OnStop() { ViewModel?.ViewDisappeared(); base.OnStop(); }

		protected override void OnDestroy()
		{
			((MvxBindingContext)BindingContext).ClearAllBindings();
			ViewModel?.ViewDestroy(IsFinishing);
			base.OnDestroy();
		}
	}

	public abstract class MvxAppCompatActivity<TViewModel> : MvxAppCompatActivity where TViewModel : class, IMvxViewModel
	{
		public new TViewModel ViewModel { get => (TViewModel)base.ViewModel; set => base.ViewModel = value; }
	}
}

namespace MvvmCross.Droid.Support.V4
{
	/// <summary>The stand-in's fragment activities share the AppCompat activity base.</summary>
	public abstract class MvxFragmentActivity : MvxAppCompatActivity { }

	public abstract class MvxFragmentActivity<TViewModel> : MvxFragmentActivity where TViewModel : class, IMvxViewModel
	{
		public new TViewModel ViewModel { get => (TViewModel)base.ViewModel; set => base.ViewModel = value; }
	}

	/// <summary>ViewModel is the DataContext; it follows the fragment's lifecycle.</summary>
	public class MvxFragment : Fragment, IMvxBindingContextOwner
	{
		IMvxViewModel viewModel;

		public IMvxBindingContext BindingContext { get; set; } = new MvxBindingContext();

		public IMvxViewModel ViewModel
		{
			get => viewModel;
			set
			{
				BindingContext.DataContext = viewModel = value;
				OnViewModelSet();
			}
		}

		public virtual void OnViewModelSet() { }
		/// <summary>
		/// No view model is created here, so a fragment has one only if code sets ViewModel;
		/// MvvmCross's MvxFragment loads its own view model when none was set.
		/// </summary>
		public override void OnCreate(Bundle savedInstanceState) { base.OnCreate(savedInstanceState); ViewModel?.ViewCreated(); }
		public override void OnStart() { base.OnStart(); ViewModel?.ViewAppearing(); }
		public override void OnResume() { base.OnResume(); ViewModel?.ViewAppeared(); }
		public override void OnPause() { ViewModel?.ViewDisappearing(); base.OnPause(); }
		public override void OnStop() { ViewModel?.ViewDisappeared(); base.OnStop(); }
		public override void OnDestroyView() { ((MvxBindingContext)BindingContext).ClearAllBindings(); base.OnDestroyView(); }
		public override void OnDestroy() { ViewModel?.ViewDestroy(true); base.OnDestroy(); }
	}
}

namespace MvvmCross.Droid.Support.V7.RecyclerView
{
	using global::Android.Support.V7.Widget;

	/// <summary>
	/// Rows are inflated from the item template (local:MvxItemTemplate="@layout/name") with their item as
	/// DataContext; tapping a row runs ItemClick with the item. A changing ItemsSource collection refreshes the rows.
	/// </summary>
	public class MvxRecyclerView : RecyclerView
	{
		IEnumerable items;

		public MvxRecyclerView(Context context) : base(context) { SetAdapter(new MvxRecyclerAdapter(this)); }

		public int ItemTemplateId { get; set; }
		public ICommand ItemClick { get; set; }

		public IEnumerable ItemsSource
		{
			get => items;
			set
			{
				if (items is INotifyCollectionChanged old) old.CollectionChanged -= OnCollectionChanged;
				items = value;
				if (items is INotifyCollectionChanged now) now.CollectionChanged += OnCollectionChanged;
				GetAdapter().NotifyDataSetChanged();
			}
		}

		/// <summary>
		/// Every collection change rebinds all rows; MvvmCross's recycler adapter sends finer
		/// notifications for adds, removes and moves.
		/// </summary>
		void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			if (AndroidHost.IsUiThread) GetAdapter().NotifyDataSetChanged();
			else AndroidHost.Post(GetAdapter().NotifyDataSetChanged);
		}

		protected override void OnFinishInflate()
		{
			if (Attributes.TryGetValue("MvxItemTemplate", out var template))
				ItemTemplateId = AndroidHost.ResourceId("Layout", template.Split('/').Last());
		}
	}

	public class MvxRecyclerAdapter : RecyclerView.Adapter
	{
		readonly MvxRecyclerView list;
		public MvxRecyclerAdapter(MvxRecyclerView list) { this.list = list; }

		public override int ItemCount => list.ItemsSource?.Cast<object>().Count() ?? 0;

		public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
		{
			var bindings = new MvxBindingContext();
			var holder = new MvxRecyclerViewHolder(MvxBindingInflater.Inflate(parent.Context, list.ItemTemplateId, null, bindings), bindings);
			// Only a tap is wired to a command; unlike MvvmCross's MvxRecyclerView, there is no
			// ItemLongClick here.
			holder.ItemView.Click += (s, e) =>
			{
				if (list.ItemClick?.CanExecute(holder.DataContext) == true) list.ItemClick.Execute(holder.DataContext);
			};
			return holder;
		}

		public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
			=> ((MvxRecyclerViewHolder)holder).BindingContext.DataContext = list.ItemsSource.Cast<object>().ElementAt(position);
	}

	public class MvxRecyclerViewHolder : RecyclerView.ViewHolder, IMvxBindingContextOwner
	{
		public MvxRecyclerViewHolder(View itemView, IMvxBindingContext context) : base(itemView) { BindingContext = context; }
		public IMvxBindingContext BindingContext { get; set; }
		public object DataContext => BindingContext.DataContext;
	}
}
