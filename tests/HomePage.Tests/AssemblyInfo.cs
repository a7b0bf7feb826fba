using Xunit;

// Mono keeps the registry in files and caches open keys, so tests that reach the registry through
// the program's parts must not run beside each other.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
