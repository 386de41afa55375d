using Xunit;

namespace Game.Tests
{
    public class StartTests
    {
        [Fact]
        public void TheStartOpensTheUpdatingScreenFromTheLoginBundle()
        {
            using (var run = new GameRun())
            {
                run.Do("frames 3");
                Assert.StartsWith("update(Clone)\n  Slider slider=0", run.Screen());
            }
        }
    }
}
