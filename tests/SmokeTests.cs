public class SmokeTests
{
	[Fact]
	public void HomeShowsAfterLoad()
	{
		using World w = new World();
		w.Load(2, null, 2f);
		Assert.True(World.Shown("Home"));
	}
}
