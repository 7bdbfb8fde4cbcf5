// Stand-in for Mono.Android's Android.Widget and Android.Webkit: widgets as plain objects holding their
// state (text, checked, progress, image URL, loaded HTML or URL); toasts go to AndroidHost.Toasts.
using System;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Text;
using Android.Views;

namespace Android.Widget
{
	/// <summary>
	/// Widgets keep their values as fields and raise their change events from the setters; nothing
	/// is drawn.
	/// </summary>
	public class FrameLayout : ViewGroup { public FrameLayout(Context context) : base(context) { } }
	public class LinearLayout : ViewGroup { public LinearLayout(Context context) : base(context) { } }

	public class RelativeLayout : ViewGroup
	{
		public RelativeLayout(Context context) : base(context) { }
		public GravityFlags Gravity { get; private set; }
		public void SetGravity(GravityFlags gravity) => Gravity = gravity;

		public new class LayoutParams : ViewGroup.LayoutParams
		{
			public LayoutParams(int width, int height) : base(width, height) { }
			public LayoutParams(ViewGroup.LayoutParams source) : base(source) { }
		}
	}

	public class TextView : View
	{
		string text = "";
		public TextView(Context context) : base(context) { }
		public event EventHandler<TextChangedEventArgs> TextChanged;
		public event EventHandler<AfterTextChangedEventArgs> AfterTextChanged;
		public string Hint { get; set; }

		/// <summary>Setting it is also how the host types: the text watchers run as after a key press.</summary>
		public string Text
		{
			get => text;
			set
			{
				text = value ?? "";
				TextChanged?.Invoke(this, new TextChangedEventArgs(text));
				AfterTextChanged?.Invoke(this, new AfterTextChangedEventArgs(text));
				OnValueChanged(nameof(Text));
			}
		}
	}

	public class EditText : TextView { public EditText(Context context) : base(context) { } }
	public class Button : TextView { public Button(Context context) : base(context) { } }
	/// <summary>
	/// Unlike Android's, this CheckedTextView has no checked state.
	/// </summary>
	public class CheckedTextView : TextView { public CheckedTextView(Context context) : base(context) { } }

	public class CompoundButton : Button
	{
		bool isChecked;
		public CompoundButton(Context context) : base(context) { }
		public event EventHandler<CheckedChangeEventArgs> CheckedChange;
		public override bool Clickable => true;

		public bool Checked
		{
			get => isChecked;
			set
			{
				if (isChecked == value) return;
				isChecked = value;
				CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
				OnValueChanged(nameof(Checked));
			}
		}

		/// <summary>A tap toggles, then runs the click handlers.</summary>
		public override bool PerformClick()
		{
			Checked = !Checked;
			base.PerformClick();
			return true;
		}

		public class CheckedChangeEventArgs : EventArgs
		{
			public CheckedChangeEventArgs(bool isChecked) { IsChecked = isChecked; }
			public bool IsChecked { get; }
		}
	}

	public class CheckBox : CompoundButton { public CheckBox(Context context) : base(context) { } }
	public class Switch : CompoundButton { public Switch(Context context) : base(context) { } }
	/// <summary>
	/// A tap on a checked radio button unchecks it here; Android's RadioButton never unchecks
	/// itself on a tap.
	/// </summary>
	public class RadioButton : CompoundButton { public RadioButton(Context context) : base(context) { } }

	public class RadioGroup : LinearLayout
	{
		public RadioGroup(Context context) : base(context) { }
		public event EventHandler<CheckedChangeEventArgs> CheckedChange;
		/// <summary>
		/// Only the event is raised; Android's RadioGroup also checks the button with that id and
		/// unchecks the others.
		/// </summary>
		public void Check(int id) => CheckedChange?.Invoke(this, new CheckedChangeEventArgs(id));

		public class CheckedChangeEventArgs : EventArgs
		{
			public CheckedChangeEventArgs(int checkedId) { CheckedId = checkedId; }
			public int CheckedId { get; }
		}
	}

	public class ImageView : View
	{
		public ImageView(Context context) : base(context) { }
		public enum ScaleType { FitCenter, CenterCrop }
		public ScaleType Scale { get; private set; }
		public Drawable Drawable { get; private set; }
		/// <summary>The URL an image loader put into this view (nothing is downloaded or drawn).</summary>
		public string ImageUrl { get; set; }
		public void SetScaleType(ScaleType scaleType) => Scale = scaleType;
		public void SetImageDrawable(Drawable drawable) => Drawable = drawable;
	}

	public class ImageButton : ImageView { public ImageButton(Context context) : base(context) { } }

	public class ProgressBar : View
	{
		int progress;
		public ProgressBar(Context context) : base(context) { }
		public bool Indeterminate { get; set; }
		public Drawable IndeterminateDrawable { get; } = new Drawable();

		public int Progress
		{
			get => progress;
			// The maximum is fixed at 100 here, and a change is reported even when the value stays
			// the same, where Android reports none.
			set { progress = Math.Clamp(value, 0, 100); OnValueChanged(nameof(Progress)); }
		}
	}

	public class SeekBar : ProgressBar
	{
		public SeekBar(Context context) : base(context) { ValueChanged += (s, p) => ProgressChanged?.Invoke(this, new ProgressChangedEventArgs(Progress)); }
		public event EventHandler<ProgressChangedEventArgs> ProgressChanged;

		public class ProgressChangedEventArgs : EventArgs
		{
			public ProgressChangedEventArgs(int progress) { Progress = progress; }
			public int Progress { get; }
		}
	}

	public class RatingBar : View
	{
		float rating;
		public RatingBar(Context context) : base(context) { }
		public event EventHandler<RatingBarChangeEventArgs> RatingBarChange;
		public float Rating { get => rating; set { rating = value; RatingBarChange?.Invoke(this, new RatingBarChangeEventArgs(value)); } }

		public class RatingBarChangeEventArgs : EventArgs
		{
			public RatingBarChangeEventArgs(float rating) { Rating = rating; }
			public float Rating { get; }
		}
	}

	public enum ToastLength { Short = 0, Long = 1 }

	/// <summary>Shown toasts are kept in AndroidHost.Toasts.</summary>
	public class Toast : Java.Lang.Object
	{
		string text;
		/// <summary>
		/// The context and duration are dropped; only the text is kept.
		/// </summary>
		public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast { text = text };
		public void Show() { lock (AndroidHost.Toasts) AndroidHost.Toasts.Add(text); }
	}
}

namespace Android.Webkit
{
	public class WebSettings : Java.Lang.Object
	{
		public bool JavaScriptEnabled { get; set; }
	}

	/// <summary>Holds what it was asked to show: HTML (Data) or a URL; nothing is fetched or run.</summary>
	public class WebView : Android.Views.View
	{
		public WebView(Context context) : base(context) { }
		public WebSettings Settings { get; } = new WebSettings();
		public string Url { get; private set; }
		public string Data { get; private set; }

		public void LoadUrl(string url) { Url = url; Data = null; }
		public void LoadDataWithBaseURL(string baseUrl, string data, string mimeType, string encoding, string historyUrl) { Url = baseUrl; Data = data; }
	}
}
