using System.Collections.Generic;
using System.Threading;
using AVAIL.UI.Core.Commands;
using Xunit;

namespace Avail.Tests.UICore
{
    public class CompositeCommandTests
    {
        [Fact]
        public void CanExecuteOnlyWhenEveryRegisteredCommandCan()
        {
            var composite = new CompositeCommand();
            Assert.False(composite.CanExecute(null));

            var secondCan = true;
            composite.Register(new CommandBase(() => { }, () => true));
            composite.Register(new CommandBase(() => { }, () => secondCan));
            Assert.True(composite.CanExecute(null));

            secondCan = false;
            Assert.False(composite.CanExecute(null));
        }

        [Fact]
        public void ExecuteRunsEachRegisteredCommandWithTheParameter()
        {
            var composite = new CompositeCommand();
            var received = new List<string>();
            var first = composite.Register(new CommandBase<string>(p => received.Add("first:" + p)));
            composite.Register(new RelayCommand<string>(p => received.Add("second:" + p)));

            composite.Execute("x");
            Assert.Equal(new[] { "first:x", "second:x" }, received);

            composite.Unregister(first);
            composite.Execute("y");
            Assert.Equal(new[] { "first:x", "second:x", "second:y" }, received);
        }

        [Fact]
        public void CancellableCompositeStopsOnCancel()
        {
            var composite = new CompositeCommandCancellable();
            var ran = new List<string>();
            var cancel = false;
            CancellationToken firstToken = default;
            composite.Register(new CancellableCommand(token =>
            {
                firstToken = token;
                ran.Add("first");
                if (cancel)
                {
                    composite.Cancel();
                }
            }));
            composite.Register(new CommandBase(() => ran.Add("second")));

            composite.Execute(null);
            cancel = true;
            composite.Execute(null);

            Assert.Equal(new[] { "first", "second", "first" }, ran);
            Assert.True(firstToken.IsCancellationRequested);
        }
    }
}
