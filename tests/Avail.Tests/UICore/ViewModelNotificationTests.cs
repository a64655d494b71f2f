using System.Collections.Generic;
using AVAIL.UI.Core.ViewModels;
using Xunit;

namespace Avail.Tests.UICore
{
    public class ViewModelNotificationTests
    {
        private class NamedViewModel : ViewModelBase
        {
            private string _name;

            public string Name
            {
                get => _name;
                set => Set(ref _name, value);
            }
        }

        [Fact]
        public void RaisesChangeNotificationOnlyOnAChangedValue()
        {
            var viewModel = new NamedViewModel();
            var raised = new List<string>();
            viewModel.PropertyChanged += (sender, e) => raised.Add(e.PropertyName);

            viewModel.Name = "a";
            viewModel.Name = "a";
            viewModel.Name = "b";

            Assert.Equal(new[] { "Name", "Name" }, raised);
            Assert.Equal("b", viewModel.Name);
        }
    }
}
