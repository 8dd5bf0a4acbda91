using Xunit;

namespace DalveTro.Tests
{
    public class ResourcesTests
    {
        [Fact]
        public void StringsOfThePartAreFoundThroughTheDesignerClass()
        {
            Assert.Equal("Copied {0}", DalveTro.Resources.Properties.Resources.Copied);
        }
    }
}
