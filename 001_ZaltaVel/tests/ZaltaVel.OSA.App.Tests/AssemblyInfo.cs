using Xunit;

// AppConfig, AppApi and the caches are process-wide statics: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
