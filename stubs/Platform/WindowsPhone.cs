// Stand-in for the Windows Phone 7 platform (a host program, not rebuilt): the few members of System.Windows,
// Microsoft.Phone.Controls and Microsoft.Phone.Shell that the app calls, and the UI dispatcher that the host
// (the example program or a test) runs until it is idle.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace System.Windows
{
    public enum Visibility
    {
        Visible,
        Collapsed
    }

    public enum MessageBoxButton
    {
        OK
    }

    public enum MessageBoxResult
    {
        OK
    }

    /// <summary>
    /// Prints the caption and the text, and answers OK, as a user who reads it would.
    /// </summary>
    public static class MessageBox
    {
        public static MessageBoxResult Show(string messageBoxText)
        {
            return Show(messageBoxText, string.Empty, MessageBoxButton.OK);
        }

        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
        {
            Console.WriteLine("[MessageBox] {0}: {1}", caption, messageBoxText);
            return MessageBoxResult.OK;
        }
    }

    public class ResourceDictionary : Dictionary<object, object>
    {
    }

    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
        public ApplicationUnhandledExceptionEventArgs(Exception exception)
        {
            ExceptionObject = exception;
        }

        public Exception ExceptionObject { get; private set; }

        public bool Handled { get; set; }
    }

    public class Application
    {
        public Application()
        {
            Current = this;
            Resources = new ResourceDictionary();
        }

        public static Application Current { get; private set; }

        public ResourceDictionary Resources { get; private set; }

        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

        /// <summary>
        /// What the platform does with an exception that the app's code left unhandled: the app's handler sees it first.
        /// </summary>
        internal bool OnUnhandledException(Exception exception)
        {
            ApplicationUnhandledExceptionEventArgs args = new ApplicationUnhandledExceptionEventArgs(exception);
            if (UnhandledException != null)
            {
                UnhandledException(this, args);
            }

            return args.Handled;
        }
    }

    public class Deployment
    {
        private static readonly Deployment s_current = new Deployment();

        public static Deployment Current
        {
            get { return s_current; }
        }

        public Threading.Dispatcher Dispatcher { get; } = new Threading.Dispatcher();
    }

    public class FrameworkElement
    {
        public string Name { get; set; }

        public object DataContext { get; set; }
    }
}

namespace System.Windows.Threading
{
    /// <summary>
    /// The UI thread's queue. Work that runs in the background (a web request) is counted until its continuation
    /// is queued, so that the host can run the queue until nothing is left to do.
    /// </summary>
    public class Dispatcher
    {
        private readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();
        private int _pending;

        public void BeginInvoke(Action action)
        {
            _queue.Add(action);
        }

        /// <summary>
        /// Runs the work on a background thread, then queues on the UI thread what the work hands back.
        /// </summary>
        public void BeginBackgroundWork(Func<Action> work)
        {
            Interlocked.Increment(ref _pending);
            Task.Run(() =>
            {
                Action continuation;
                try
                {
                    continuation = work();
                }
                catch (Exception ex)
                {
                    continuation = () => { throw ex; };
                }

                _queue.Add(continuation);
                Interlocked.Decrement(ref _pending);
            });
        }

        /// <summary>
        /// The host's loop: runs the queued work on this thread until the queue is empty and no background work is left.
        /// An exception thrown by queued work goes to Application.UnhandledException, else on up.
        /// </summary>
        public void RunUntilIdle()
        {
            while (true)
            {
                Action action;
                if (_queue.TryTake(out action, 20))
                {
                    try
                    {
                        action();
                    }
                    catch (Exception ex)
                    {
                        if (Application.Current == null || !Application.Current.OnUnhandledException(ex))
                        {
                            throw;
                        }
                    }
                }
                else if (Volatile.Read(ref _pending) == 0 && _queue.Count == 0)
                {
                    return;
                }
            }
        }
    }
}

namespace System.Windows.Controls
{
    public class SelectionChangedEventArgs : EventArgs
    {
        public SelectionChangedEventArgs(IList removedItems, IList addedItems)
        {
            RemovedItems = removedItems;
            AddedItems = addedItems;
        }

        public IList AddedItems { get; private set; }

        public IList RemovedItems { get; private set; }
    }
}

namespace Microsoft.Phone.Controls
{
    using System.Windows;
    using Microsoft.Phone.Shell;

    public class PivotItem : FrameworkElement
    {
    }

    /// <summary>
    /// The frame keeps the page Uris that were navigated to; the host makes a page's view model through the locator,
    /// as the page's DataContext binding does on the phone.
    /// </summary>
    public class PhoneApplicationFrame
    {
        private readonly Stack<Uri> _backStack = new Stack<Uri>();

        public Uri CurrentSource { get; private set; }

        public void Navigate(Uri source)
        {
            if (CurrentSource != null)
            {
                _backStack.Push(CurrentSource);
            }

            CurrentSource = source;
        }

        public void GoBack()
        {
            CurrentSource = _backStack.Pop();
        }
    }

    public class PhoneApplicationPage : FrameworkElement
    {
        public IApplicationBar ApplicationBar { get; set; }

        /// <summary>
        /// Stands in for the method that the Windows Phone SDK generates from the page's XAML, which is not compiled here.
        /// </summary>
        protected void InitializeComponent()
        {
        }
    }
}

namespace Microsoft.Phone.Shell
{
    public interface IApplicationBar
    {
        bool IsVisible { get; set; }

        IList Buttons { get; }
    }

    public class ApplicationBarIconButton
    {
        public bool IsEnabled { get; set; }
    }

    public class LaunchingEventArgs : EventArgs
    {
    }

    public class ActivatedEventArgs : EventArgs
    {
    }

    public class DeactivatedEventArgs : EventArgs
    {
    }

    public class PhoneApplicationService
    {
        // The phone keeps the transient state while the app is tombstoned and hands it back to the app made anew.
        private static readonly IDictionary<string, object> s_state = new Dictionary<string, object>();

        public PhoneApplicationService()
        {
            Current = this;
        }

        public static PhoneApplicationService Current { get; private set; }

        public IDictionary<string, object> State
        {
            get { return s_state; }
        }

        public event EventHandler<LaunchingEventArgs> Launching;

        public event EventHandler<ActivatedEventArgs> Activated;

        public event EventHandler<DeactivatedEventArgs> Deactivated;

        public void RaiseLaunching()
        {
            // A launched app starts with no transient state.
            s_state.Clear();
            if (Launching != null)
            {
                Launching(this, new LaunchingEventArgs());
            }
        }

        public void RaiseActivated()
        {
            if (Activated != null)
            {
                Activated(this, new ActivatedEventArgs());
            }
        }

        public void RaiseDeactivated()
        {
            if (Deactivated != null)
            {
                Deactivated(this, new DeactivatedEventArgs());
            }
        }
    }
}
