using Xunit;

public class StartTests
{
    [Fact]
    public void MainScreenShowsFirst()
    {
        using (Play play = new Play())
        {
            Assert.StartsWith("view: mainScreenView", play.Do("show"));
        }
    }
}
