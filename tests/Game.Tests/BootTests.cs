using Xunit;

public class BootTests
{
	[Fact]
	public void Placeholder()
	{
		Assert.Equal(4, GameConstants.NumLevelsPerChapter);
	}
}
