using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;

namespace DeepL.Utilities.Extensions
{
    public static class Extensions
    {
        public static void DisposeLaterBy(this IDisposable disposable, CompositeDisposable disposables) => disposables.Add(disposable);

        public static bool Not(this bool value) => !value;

        public static IObservable<EventPattern<PropertyChangedEventArgs>> ObserveProperty(this INotifyPropertyChanged source, params string[] propertyNames)
        {
            return Observable.FromEventPattern<PropertyChangedEventHandler, PropertyChangedEventArgs>(
                    handler => source.PropertyChanged += handler,
                    handler => source.PropertyChanged -= handler)
                .Where(change => propertyNames.Contains(change.EventArgs.PropertyName));
        }

        public static IObservable<EventPattern<NotifyCollectionChangedEventArgs>> ObserveCollectionChanges(this INotifyCollectionChanged source)
        {
            return Observable.FromEventPattern<NotifyCollectionChangedEventHandler, NotifyCollectionChangedEventArgs>(
                handler => source.CollectionChanged += handler,
                handler => source.CollectionChanged -= handler);
        }

        public static void HandleException(this Task task, Action<Exception> onError = null)
        {
            task.ContinueWith(failed => onError?.Invoke(failed.Exception.InnerException), TaskContinuationOptions.OnlyOnFaulted);
        }

        public static bool IsValidFileName(this string fileName) =>
            !string.IsNullOrWhiteSpace(fileName) && fileName.IndexOfAny(Path.GetInvalidFileNameChars()) < 0;

        public static string GetFileName(this string path) => Path.GetFileName(path);

        public static string GetDirectory(this string path) => Path.GetDirectoryName(path);
    }
}
