using System.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameJobsTests
{
    [Fact]
    public void StartShowsTheTitleAfterTheCameraFit()
    {
        Host host = new Host();
        host.Wait(7);

        Assert.Equal(Game._STATE.TitleScreen, Game.Instance.State);
        Assert.Equal(512f, Game.Instance.ActualSize);
        Assert.Contains("batch QuadBatch_Title", host.Show());
        Assert.Contains(host.Texts(), t => t.Text == "00000000");
        Assert.Contains(host.Texts(), t => t.Text == "0000");
    }
}
