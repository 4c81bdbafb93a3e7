using UnityEngine;
using Xunit;

public class StoryTests : TestGame
{
    [Fact]
    public void GotoContinuesAtItsLabelAsAChoiceDoes()
    {
        StartStory();
        Assert.Equal("one", Said);
        Do("tap");
        Assert.Equal("two", Said);
        Do("tap");
        Assert.Equal("three", Said);
        Do("tap");
        Assert.Equal("four", Said);
    }
}
