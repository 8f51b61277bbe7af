using Xunit;

// The services are static and share the program's folder, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
