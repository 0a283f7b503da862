using Xunit;

// The stand-ins keep one engine per process (the frame loop, the stage, PlayerPrefs): tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
