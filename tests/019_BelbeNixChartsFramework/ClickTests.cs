using System.IO;
using Xunit;

namespace BelbeNix.ChartsFramework.Tests
{
    [Collection("BelbeNixCore")]
    public class ClickTests : IClassFixture<ManagerJobsFixture>
    {
        private readonly ManagerJobsFixture _app;

        public ClickTests(ManagerJobsFixture app)
        {
            _app = app;
        }

        // File > New > WatchList is handled both by the item's Click and by the manager's ItemClick;
        // each pick, the second one too, makes one watchlist.
        [Fact]
        public void EachMenuPickRunsItsCommandOnce()
        {
            string folder = _app.Folder + "WatchLists";
            for (int pick = 1; pick <= 2; pick++)
            {
                _app.Window.GetItem("MdiWatchList").RaiseClick();
                ManagerJobsFixture.Pump(1000);
                _app.Window.SymbolManager.SymTreeView.SelectedNode.EndEdit(true);
                Assert.Equal(pick, Directory.GetFiles(folder, "*.wl").Length);
            }
        }
    }
}
