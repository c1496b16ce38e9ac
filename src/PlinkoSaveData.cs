/*
 * Extends the shared save manager with the game's six buckets, and records endless play time
 * before the base pause handling runs.
 */
using Core.Utils;
using Evrario.Utils;

public class PlinkoSaveData : EvrarioSaveDataManager
{
    /// <summary>
    /// Hidden with new so callers get the typed subclass from SaveDataManager instead of the base
    /// type.
    /// </summary>
    public new static PlinkoSaveData Instance
    {
        get
        {
            return SaveDataManager.GetTypedInstance<PlinkoSaveData>();
        }
    }

    protected override void CreateBuckets()
    {
        base.CreateBuckets();

        AddBucket(new BucketFtue(), false);
        AddBucket(new BucketChallenge(), false);
        AddBucket(new BucketEndless(), false);
        AddBucket(new BucketFB(), false);
        AddBucket(new BucketAudio(), false);
        AddBucket(new BucketBasket(), false);
    }
    
    protected override void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            // Called before base.OnApplicationPause, so the play duration is recorded before the
            // base pause handling.
            GameManager.Instance.SaveEndlessPlayDurationIfRequired();
        }
        
        base.OnApplicationPause(pause);
    }

    protected override void OnApplicationQuit()
    {
        base.OnApplicationQuit();
    }
}
