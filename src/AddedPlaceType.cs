// Where a rewarded ad was watched: the "how" of the AD_Played analytics event, numbered beside the
// 3 (the gold store's free gold) and 4 (the clear reward) that N5GameMaster.StoreAndSettings.cs sends.
public enum AddedPlaceType
{
    STORE_GEM0 = 2,
}
