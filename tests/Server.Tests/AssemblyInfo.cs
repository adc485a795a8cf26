// The program keeps some state in statics (the data protector, the application log), so the
// servers of the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
