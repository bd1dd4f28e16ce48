// Where a rewarded ad was watched: the "how" of the AD_Played analytics event (N5GameMaster.9.cs
// sends 3 for the gold store's free gold and 4 for the clear reward).
public enum AddedPlaceType
{
    STORE_GEM0 = 2,
    STORE_GOLD0,
    CLEAR,
}
