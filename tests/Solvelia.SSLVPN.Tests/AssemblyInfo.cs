// ConfigValidation keeps its parse cursor in static fields, so validations must not overlap.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
