using Xunit;

// The engine stand-in is one world per process: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
