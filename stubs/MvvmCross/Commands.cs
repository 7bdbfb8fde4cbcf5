// Stand-in for MvvmCross core's MvvmCross.Commands (IMvxCommand, MvxCommand, MvxCommand<T>),
// written from the app's calls: commands made from one action, always executable.
using System;
using System.Windows.Input;

namespace MvvmCross.Commands
{
	public interface IMvxCommand : ICommand
	{
	}

	public class MvxCommand : IMvxCommand
	{
		readonly Action _execute;

		public MvxCommand(Action execute)
		{
			_execute = execute;
		}

		public event EventHandler CanExecuteChanged { add { } remove { } }
		public bool CanExecute(object parameter) => true;
		public void Execute(object parameter) => _execute();
	}

	/// <summary>The parameter is passed on as T (default when it is null or of another type).</summary>
	public class MvxCommand<T> : IMvxCommand
	{
		readonly Action<T> _execute;

		public MvxCommand(Action<T> execute)
		{
			_execute = execute;
		}

		public event EventHandler CanExecuteChanged { add { } remove { } }
		public bool CanExecute(object parameter) => true;
		public void Execute(object parameter) => _execute(parameter is T t ? t : default);
	}
}
