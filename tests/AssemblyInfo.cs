using Xunit;

// The engine and the stand-ins keep static state (PositionableHelper.PositiveYIsUp, the save root,
// the signed-in gamers): tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
