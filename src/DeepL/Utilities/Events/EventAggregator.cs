using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;

namespace DeepL.Utilities.Events
{
    public interface IEventPublisher
    {
        void Publish<T>(T message);
    }

    public interface IEventAggregator : IEventPublisher
    {
        IObservable<T> Observe<T>();
    }

    internal class EventAggregator : IEventAggregator
    {
        private readonly ISubject<object> messages = Subject.Synchronize(new Subject<object>());

        public void Publish<T>(T message) => messages.OnNext(message);

        public IObservable<T> Observe<T>() => messages.OfType<T>();
    }
}
