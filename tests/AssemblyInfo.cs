using Xunit;

// The program keeps one open tree, one undo list and one settings store: tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
