using Xunit;

// The rule tests set the game's static state (MyStatus, UserFreeData, the masters): one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
