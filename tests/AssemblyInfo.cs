// The code under test keeps process-wide state (DependencyManager, settings under the user's folder),
// so the tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
