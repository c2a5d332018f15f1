// The program keeps process-wide state (singletons, the Unity stand-in's frame loop): tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
