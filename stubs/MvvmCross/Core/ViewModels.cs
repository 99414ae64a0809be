// Stand-in for MvvmCross (not served by any registry here): view-model base classes and
// interfaces, property-change helpers, MvxNotifyTask and MvxObservableCollection, written from how
// the app's view models and models use them.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using MvvmCross.Logging;

namespace MvvmCross.ViewModels
{
    /// <summary>INotifyPropertyChanged helpers; events are raised synchronously on the calling thread.</summary>
    public abstract class MvxNotifyPropertyChanged : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public Task RaisePropertyChanged([CallerMemberName] string whichProperty = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(whichProperty));
            return Task.CompletedTask;
        }

        public Task RaisePropertyChanged<T>(Expression<Func<T>> property)
            => RaisePropertyChanged(PropertyName(property.Body));

        private static string PropertyName(Expression body) => body switch
        {
            MemberExpression m => m.Member.Name,
            UnaryExpression u => PropertyName(u.Operand),
            _ => throw new ArgumentException("RaisePropertyChanged expects () => Property, got " + body),
        };

        /// <summary>Stores the value and raises PropertyChanged when it differs; true if it changed.</summary>
        protected bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(storage, value)) return false;
            storage = value;
            RaisePropertyChanged(propertyName);
            return true;
        }
    }

    /// <summary>Navigation options bag (only ever passed as null by the app).</summary>
    public interface IMvxBundle
    {
    }

    public interface IMvxViewModel
    {
        Task Initialize();
        void ViewDestroy(bool viewFinishing = true);
    }

    public interface IMvxViewModel<TParameter> : IMvxViewModel
    {
        void Prepare(TParameter parameter);
    }

    public interface IMvxViewModelResult<TResult> : IMvxViewModel
    {
        /// <summary>Set by Navigate&lt;TVM,TParam,TResult&gt;; Close(vm, result) completes it.</summary>
        TaskCompletionSource<object> CloseCompletionSource { get; set; }
    }

    public interface IMvxViewModel<TParameter, TResult> : IMvxViewModel<TParameter>, IMvxViewModelResult<TResult>
    {
    }

    /// <summary>
    /// Lifecycle as the navigation service runs it: constructed through IoC, Prepare(parameter) when
    /// one is given, Initialize(), and ViewDestroy() when its page leaves the screen for good.
    /// </summary>
    public abstract class MvxViewModel : MvxNotifyPropertyChanged, IMvxViewModel
    {
        protected MvxViewModel()
        {
        }

        public virtual Task Initialize() => Task.CompletedTask;

        public virtual void ViewDestroy(bool viewFinishing = true)
        {
        }
    }

    public abstract class MvxViewModel<TParameter> : MvxViewModel, IMvxViewModel<TParameter>
    {
        public abstract void Prepare(TParameter parameter);
    }

    public abstract class MvxViewModel<TParameter, TResult> : MvxViewModel, IMvxViewModel<TParameter, TResult>
    {
        public TaskCompletionSource<object> CloseCompletionSource { get; set; }

        public abstract void Prepare(TParameter parameter);

        public override void ViewDestroy(bool viewFinishing = true)
        {
            // A page that goes away without a result releases whoever awaits it.
            if (viewFinishing) CloseCompletionSource?.TrySetCanceled();
            base.ViewDestroy(viewFinishing);
        }
    }

    public class MvxObservableCollection<T> : ObservableCollection<T>
    {
        public MvxObservableCollection()
        {
        }

        public MvxObservableCollection(IEnumerable<T> items) : base(items)
        {
        }
    }

    /// <summary>
    /// Starts a task and watches it: a failure is logged, never rethrown, so view models can start
    /// loading from Initialize without awaiting it.
    /// </summary>
    public sealed class MvxNotifyTask
    {
        private static int _running;

        /// <summary>Hook: how many tasks made by Create have not finished yet.</summary>
        public static int RunningCount => Volatile.Read(ref _running);

        private MvxNotifyTask(Task task)
        {
            Task = task;
            if (task.IsCompleted) { Observe(task); return; }
            Interlocked.Increment(ref _running);
            task.ContinueWith(t => { Interlocked.Decrement(ref _running); Observe(t); }, TaskScheduler.Default);
        }

        /// <summary>The watched task (completes when the work does; may be faulted or canceled).</summary>
        public Task Task { get; }

        public static MvxNotifyTask Create(Task task) => new MvxNotifyTask(task ?? Task.CompletedTask);

        public static MvxNotifyTask Create(Func<Task> asyncAction)
        {
            Task task;
            try { task = asyncAction() ?? Task.CompletedTask; }
            catch (Exception e) { task = Task.FromException(e); }
            return new MvxNotifyTask(task);
        }

        private static void Observe(Task t)
        {
            if (t.IsFaulted) MvxLog.Error("MvxNotifyTask failed", t.Exception?.GetBaseException());
        }
    }
}
