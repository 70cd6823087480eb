using Xunit;

namespace Hardcodet.Wpf.TaskbarNotification.Tests
{
    public class DisposableTests
    {
        [Fact]
        public void DisposeRunsTheActionOnce()
        {
            int runs = 0;
            var disposable = new Disposable(() => runs++);

            // The second call must not run the action again.
            disposable.Dispose();
            disposable.Dispose();

            Assert.Equal(1, runs);
        }
    }
}
