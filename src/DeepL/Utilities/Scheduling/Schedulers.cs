using System.Reactive.Concurrency;
using System.Threading;

namespace DeepL.Utilities.Scheduling
{
    public interface IHaveMainScheduler
    {
        IScheduler MainScheduler { get; }
    }

    public interface IHaveBackgroundScheduler
    {
        IScheduler BackgroundScheduler { get; }
    }

    internal class Schedulers : IHaveMainScheduler, IHaveBackgroundScheduler
    {
        public IScheduler MainScheduler { get; } = SynchronizationContext.Current is { } context
            ? new SynchronizationContextScheduler(context)
            : CurrentThreadScheduler.Instance;

        public IScheduler BackgroundScheduler => TaskPoolScheduler.Default;
    }
}
