// The engine stand-in is one static world: tests run one after another.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
