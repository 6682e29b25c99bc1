using System.Collections.Generic;
using System.Linq;
using Xunit;
using Xunit.Abstractions;

[assembly: CollectionBehavior(DisableTestParallelization = true)]
[assembly: TestCollectionOrderer("Tests.WindowThreadsLast", "Tests")]

namespace Tests
{
    // Runs the classes that start a program's window loops on threads of their own after all others:
    // Mono's Windows Forms keeps state of those threads that later modal dialogs trip over.
    public class WindowThreadsLast : ITestCollectionOrderer
    {
        public IEnumerable<ITestCollection> OrderTestCollections(IEnumerable<ITestCollection> collections) =>
            collections.OrderBy(c => c.DisplayName.EndsWith("IctConfig.MainWindowTests"));
    }
}
