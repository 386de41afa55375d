using Xunit;

namespace Game.Tests
{
    public class StartTests
    {
        [Fact]
        public void TheStartLoadsTheFirstSceneRunsFramesAndAnswersScreen()
        {
            using (var run = new GameRun())
            {
                run.Do("frames 3");
                Assert.StartsWith("AppLoader", run.Screen());
            }
        }
    }
}
