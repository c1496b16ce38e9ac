/// <summary>
/// A save bucket keyed "BUCKET_DEFAULT" that registers only the keys its base class adds.
/// </summary>
public class BucketDefault : BucketBase
{
    private const string BUCKET_KEY = "BUCKET_DEFAULT";

    public override string GetBucketKey()
    {
        return BUCKET_KEY;
    }
}
