using Xunit;

// The engine stand-in keeps its state in static fields: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
