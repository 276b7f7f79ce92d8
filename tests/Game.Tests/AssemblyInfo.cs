using Xunit;

// The engine stand-in and the game's singletons are process-wide: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
[assembly: TestCollectionOrderer("Game.Tests.BootTestsLast", "Game.Tests")]
