/*
 * Keeps members that MvvmCross bindings reach only through reflection from being removed by the
 * Xamarin linker. Each Include method subscribes to events, reads or sets properties, or calls
 * constructors of one type. That creates static references the linker can see. The side effects
 * inside the handlers do not matter; only the member references do.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows.Input;
using Android.App;
using Android.Text;
using Android.Views;
using Android.Widget;
using MvvmCross.Binding.BindingContext;
using MvvmCross.IoC;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

namespace telrizo.FOMO.Droid {
    /// <summary>
    /// Preserve with AllMembers keeps these Include methods themselves, because removing them would
    /// also remove the references they contain.
    /// </summary>
    [Android.Runtime.Preserve(AllMembers = true)]
    public class Linker {
        /// <summary>
        /// Button-specific linker
        /// </summary>
        /// <param name="button"></param>
        public void Include(Button button) {
            // References Button.Click and both the getter and setter of Text.
            button.Click += (s, e) => button.Text = button.Text ?? "";
        }

        public void Include(CheckBox checkBox) {
            // Preserves CheckedChange and the Checked getter and setter used by two-way binding.
            checkBox.CheckedChange += (sender, args) => { checkBox.Checked = !checkBox.Checked; };
        }

        public void Include(Switch @switch) {
            @switch.CheckedChange += (sender, args) => { @switch.Checked = !@switch.Checked; };
        }

        public void Include(View view) {
            // Keeps View.Click and ContentDescription.
            view.Click += (s, e) => view.ContentDescription = view.ContentDescription ?? "";
        }
        
        public void Include(TextView text) {
            // Covers AfterTextChanged, Text and Hint, which text bindings use.
            text.AfterTextChanged += (sender, args) => { text.Text = text.Text ?? ""; };
            text.Hint = text.Hint ?? "";
        }

        public void Include(CheckedTextView text) {
            text.AfterTextChanged += (sender, args) => { text.Text = text.Text ?? ""; };
            text.Hint = text.Hint ?? "";
            // Also keeps TextChanged for CheckedTextView.
            text.TextChanged += (sender, args) => { text.Text = "" + text.Text; };
            text.Hint = "" + text.Hint;
        }

        public void Include(CompoundButton cb) {
            cb.CheckedChange += (sender, args) => { cb.Checked = !cb.Checked; };
        }

        public void Include(SeekBar sb) {
            // Keeps ProgressChanged and the Progress property.
            sb.ProgressChanged += (sender, args) => { sb.Progress = sb.Progress + 1; };
        }

        public void Include(RadioGroup radioGroup) {
            // Preserves CheckedChange, the CheckedId argument and the Check method.
            radioGroup.CheckedChange += (sender, args) => { radioGroup.Check(args.CheckedId); };
        }

        public void Include(RadioButton radioButton) {
            radioButton.CheckedChange += (sender, args) => { radioButton.Checked = args.IsChecked; };
        }

        public void Include(RatingBar ratingBar) {
            ratingBar.RatingBarChange += (sender, args) => { ratingBar.Rating = 0f + ratingBar.Rating; };
        }
        public void Include(Activity act) {
            // Keeps Activity.Title.
            act.Title = act.Title ?? "";
        }

        /// <summary>
        /// A putative binding to implement INotifyCollectionChanged - don't use this!
        /// </summary>
        /// <param name="changed"></param>
        public void Include(INotifyCollectionChanged changed) {
            changed.CollectionChanged += (s, e) => {
                // Touches every property of NotifyCollectionChangedEventArgs that a collection
                // binding reads; the formatted string is discarded.
                string.Format("{0}{1}{2}{3}{4}", e.Action, e.NewItems, e.NewStartingIndex, e.OldItems, e.OldStartingIndex);
            };
        }

        /// <summary>
        /// Command-specific linker - don't use this!
        /// </summary>
        /// <param name="command"></param>
        public void Include(ICommand command) {
            // References CanExecuteChanged, CanExecute and Execute for command bindings.
            command.CanExecuteChanged += (s, e) => {
                if (command.CanExecute(null)) {
                    command.Execute(null);
                }
            };
        }

        public void Include(MvxPropertyInjector injector) {
            // Only the constructor reference matters; assigning to the parameter has no effect
            // outside the method.
            injector = new MvxPropertyInjector();
        }

        public void Include(INotifyPropertyChanged changed) {
            changed.PropertyChanged += (sender, e) => {
                // Keeps the PropertyName getter on PropertyChangedEventArgs.
                var whatever = e.PropertyName;
            };
        }

        public void Include(MvxTaskBasedBindingContext context) {
            context.Dispose();
            // Keeps Dispose and the parameterless constructor.
            new MvxTaskBasedBindingContext().Dispose();
        }

        public void Include(MvxNavigationService service, IMvxViewModelLoader loader) {
            // Keeps the two-argument MvxNavigationService constructor.
            service = new MvxNavigationService(null, loader);
        }

        public void Include(ConsoleColor color) {
            Console.Write("");
            Console.WriteLine("");
            // Keeps Console.Write, Console.WriteLine and the ForegroundColor getter and setter.
            color = Console.ForegroundColor;
            Console.ForegroundColor = ConsoleColor.Red;
            Console.ForegroundColor = ConsoleColor.Yellow;
            Console.ForegroundColor = ConsoleColor.Magenta;
            Console.ForegroundColor = ConsoleColor.White;
            Console.ForegroundColor = ConsoleColor.Gray;
            Console.ForegroundColor = ConsoleColor.DarkGray;
        }
    }
}
