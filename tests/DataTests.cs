using System.Collections.Generic;
using Xunit;

public class DataTests : GameTest
{
    [Fact]
    public void UserDataSumsStarsAndJoinsBallsKeepingTheFirstOrder()
    {
        var sum = new UserData { Stars = 3, Balls = new List<int> { 2, 0 } } + new UserData { Stars = 4, Balls = new List<int> { 0, 1 } };
        Assert.Equal(7, sum.Stars);
        Assert.Equal(new[] { 2, 0, 1 }, sum.Balls);
    }
}
