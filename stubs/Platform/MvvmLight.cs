// Stand-in for MVVM Light (GalaSoft.MvvmLight): the view model base, the relay commands and the messenger types
// that the app calls.
using System;
using System.ComponentModel;
using System.Windows.Input;

namespace GalaSoft.MvvmLight
{
    using GalaSoft.MvvmLight.Messaging;

    public abstract class ViewModelBase : INotifyPropertyChanged
    {
        protected ViewModelBase(IMessenger messenger)
        {
            // A null messenger stays null in this stub, unlike MVVM Light, where MessengerInstance
            // then falls back to Messenger.Default.
            MessengerInstance = messenger;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected IMessenger MessengerInstance { get; private set; }

        protected void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}

namespace GalaSoft.MvvmLight.Command
{
    public class RelayCommand : ICommand
    {
        private readonly Action _execute;

        public RelayCommand(Action execute)
        {
            // A null action is stored here and fails only on Execute, unlike MVVM Light, whose
            // constructor throws ArgumentNullException.
            _execute = execute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            _execute();
        }
    }

    public class RelayCommand<T> : ICommand
    {
        private readonly Action<T> _execute;

        public RelayCommand(Action<T> execute)
        {
            _execute = execute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            _execute((T)parameter);
        }
    }
}

namespace GalaSoft.MvvmLight.Messaging
{
    public interface IMessenger
    {
        void Register<TMessage>(object recipient, Action<TMessage> action);

        void Send<TMessage>(TMessage message);
    }

    public class NotificationMessage
    {
        public NotificationMessage(string notification)
        {
            Notification = notification;
        }

        public string Notification { get; private set; }
    }
}
