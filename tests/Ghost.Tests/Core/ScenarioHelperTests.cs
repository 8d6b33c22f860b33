/*
 * Checks that RenameActivityAndNamespaceNames rewrites old activity names and namespaces inside a
 * XAML string, both in clr-namespace imports and in quoted attribute values. It also checks that
 * running the rename a second time changes nothing.
 */
using Ghost.Core.Helpers;
using Xunit;

namespace Ghost.Tests.Core
{
    public class ScenarioHelperTests
    {
        [Fact]
        public void Rename_MovesNamespacesAndQuotedNames_Once()
        {
            string xaml = "<x xmlns:a=\"clr-namespace:Ghost.Activities.Cognitive.Lemma\" t=\"Lemma\" v=\"RaplaceValue\" n=\"Ghost.Activities.Text\" />";

            string renamed = xaml.RenameActivityAndNamespaceNames();

            Assert.Equal("<x xmlns:a=\"clr-namespace:Ghost.Activities.Ralrovan.RalrovanLemma\" t=\"RalrovanLemma\" v=\"ReplaceValues\" n=\"Ghost.Activities.Core.Text\" />", renamed);
            // A second pass must leave the result as it is. For example, RalrovanLemma must not be
            // renamed again.
            Assert.Equal(renamed, renamed.RenameActivityAndNamespaceNames());
        }
    }
}
