using Xunit;

// The game keeps its state in statics (UserData, the Unity stand-in's scene, HttpRequestManager), as
// Unity's one process did: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
