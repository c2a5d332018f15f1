/*
 * Covers Bundle as a typed key-value store: the application context returns the same bundle on
 * each call, and MergeBundle fills the primary bundle from the secondary.
 */
using Context;
using Xunit;

namespace Tests.Context
{
    public class BundleTests
    {
        [Fact]
        public void ValuesPutInTheApplicationBundleAreReadBackByKeyAndType()
        {
            Bundle bundle = ApplicationContext.Instance.GetBundle();
            bundle.PutValue("UserInfo.UserId", 42L);
            // An empty key is ignored, so reading it back gives null.
            bundle.PutValue("", "ignored");

            Assert.Equal(42L, ApplicationContext.Instance.GetBundle().GetValue<long>("UserInfo.UserId"));
            Assert.Null(bundle.GetValue(""));
            // A missing key reads as the type's default, 0 for int.
            Assert.Equal(0, bundle.GetValue<int>("missing"));
            // The stored value is a long, so reading it as string throws InvalidCastException.
            Assert.Throws<System.InvalidCastException>(() => bundle.GetValue<string>("UserInfo.UserId"));
        }

        [Fact]
        public void MergeKeepsThePrimaryValuesAndAddsTheMissingOnes()
        {
            var primary = new Bundle();
            primary.PutValue("a", 1);
            var secondary = new Bundle();
            secondary.PutValue("a", 2);
            secondary.PutValue("b", 3);

            Bundle merged = Bundle.MergeBundle(primary, secondary);

            // The primary bundle itself is returned; where a key is in both, the primary's value
            // wins.
            Assert.Same(primary, merged);
            Assert.Equal(1, merged.GetValue<int>("a"));
            Assert.Equal(3, merged.GetValue<int>("b"));
        }
    }
}
