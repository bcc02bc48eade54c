using Xunit;

// The native sqlite3mc library fails keyed opens at random under Mono when test classes use it
// from several threads at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
