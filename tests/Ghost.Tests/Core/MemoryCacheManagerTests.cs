/*
 * Exercises MemoryCacheManager. A second Set on a key replaces its value, and Remove deletes every
 * key that starts with the given text.
 */
using Ghost.Core.Caching;
using Xunit;

namespace Ghost.Tests.Core
{
    public class MemoryCacheManagerTests
    {
        [Fact]
        public void Set_ReplacesValue_RemoveTakesPrefix()
        {
            var cache = new MemoryCacheManager();
            cache.Set("mcm_user_1", "a");
            cache.Set("mcm_user_1", "b");
            cache.Set("mcm_user_2", "c", 30);
            cache.Set("mcm_robot_1", "d");

            Assert.Equal("b", cache.Get("mcm_user_1"));

            // Both mcm_user_ keys go, including the one set with 30, while mcm_robot_1 stays.
            cache.Remove("mcm_user_");

            Assert.False(cache.IsSet("mcm_user_1"));
            Assert.False(cache.IsSet("mcm_user_2"));
            Assert.Equal("d", cache.Get("mcm_robot_1"));
            // Removes the entries left over with this test's prefix.
            cache.Remove("mcm_");
        }
    }
}
