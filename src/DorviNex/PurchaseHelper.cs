/*
 * Maps store product identifiers to in-game rewards and back. RestorePurchasedItem takes an
 * identifier, compares it with each stored key in a fixed order and applies the matching grant to
 * GameManager.Instance.playerData. The PurchaseKeyBy… and …PurchaseKey methods go the other way:
 * they turn a coat id, a chapter number or a fixed product into the identifier string. Every key
 * lives in a private static readonly field, so both directions share one set of strings, and
 * changing a field changes both what is requested and what a restore grants.
 */
using UnityEngine;

namespace DorviNex
{
    /// <summary>
    /// Holds no state of its own. Every grant goes through GameManager.Instance.playerData, so
    /// GameManager must be set up before RestorePurchasedItem is called.
    /// </summary>
    public static class PurchaseHelper 
    {
        /// <summary>
        /// One product whose restore calls BuyAdsRemoveAndLiveUnlimit. RemoveAdsPurchaseKey returns
        /// it, and it is the first key RestorePurchasedItem checks.
        /// </summary>
        private static readonly string RmAdsReliveKey = "mrpurchase01";

        /// <summary>
        /// Returned only by EnergyRecoverPurchaseKey. RestorePurchasedItem has no branch for this
        /// key, so restoring it changes no player data and still returns true.
        /// </summary>
        private static readonly string EnergyRecoverKey = "mrpurchase07";

        /// <summary>
        /// Chapter keys exist only for chapters 2, 3 and 4. PurchaseKeyByChapterId maps those
        /// numbers to these fields, and every other chapter number gets null.
        /// </summary>
        private static readonly string UnlockChapter2Key = "mrpurchase04";
        private static readonly string UnlockChapter3Key = "mrpurchase05";
        private static readonly string UnlockChapter4Key = "mrpurchase06";

        /// <summary>
        /// One key per coat id, from 30001 to 30016 with no 30009. The coat id each key stands for
        /// comes from the field's use in the two lookups, not from the text of the string.
        /// </summary>
        private static readonly string Character30001Key = "v1_mrcharacter01";
        private static readonly string Character30002Key = "v1_mrcharacter02";
        private static readonly string Character30003Key = "v1_mrcharacter03";
        private static readonly string Character30004Key = "v1_mrcharacter04";
        private static readonly string Character30005Key = "v1_mrcharacter05";
        private static readonly string Character30006Key = "v1_mrcharacter06";
        private static readonly string Character30007Key = "v1_mrcharacter07";
        private static readonly string Character30008Key = "v1_mrcharacter08";
        private static readonly string Character30010Key = "v1_mrcharacter10";
        private static readonly string Character30011Key = "v1_mrcharacter11";
        private static readonly string Character30012Key = "v1_mrcharacter12";
        private static readonly string Character30013Key = "v1_mrcharacter13";
        private static readonly string Character30014Key = "v1_mrcharacter14";
        private static readonly string Character30015Key = "v1_mrcharacter15";
        private static readonly string Character30016Key = "v1_mrcharacter17";

        /// <summary>
        /// Bundle keys that grant one avatar together with the ads-removal reward.
        /// RestorePurchasedItem checks them only after every plain key has failed to match, and no
        /// PurchaseKey method returns them.
        /// </summary>
        private static readonly string Character30001RmAdsReliveKey = "not defined";
        private static readonly string Character30002RmAdsReliveKey = "not defined";
        private static readonly string Character30003RmAdsReliveKey = "not defined";
        private static readonly string Character30004RmAdsReliveKey = "not defined";
        private static readonly string Character30005RmAdsReliveKey = "not defined";
        private static readonly string Character30006RmAdsReliveKey = "not defined";
        private static readonly string Character30007RmAdsReliveKey = "not defined";
        private static readonly string Character30008RmAdsReliveKey = "not defined";
        private static readonly string Character30010RmAdsReliveKey = "not defined";
        private static readonly string Character30011RmAdsReliveKey = "not defined";
        private static readonly string Character30012RmAdsReliveKey = "not defined";
        private static readonly string Character30013RmAdsReliveKey = "not defined";
        private static readonly string Character30014RmAdsReliveKey = "not defined";
        private static readonly string Character30015RmAdsReliveKey = "not defined";
        private static readonly string Character30016RmAdsReliveKey = "not defined";

        /// <summary>
        /// Applies the reward for one purchase identifier. Each key is compared with string.Equals,
        /// which is exact and case-sensitive, in top-to-bottom order, and at most one branch runs.
        /// Only null or empty input returns false.
        /// </summary>
        public static bool RestorePurchasedItem(string identifier)
        {
            if (string.IsNullOrEmpty(identifier))
            {
                return false;
            }

            if (RmAdsReliveKey.Equals(identifier))
            {
                GameManager.Instance.playerData.BuyAdsRemoveAndLiveUnlimit();
            }
            else if (UnlockChapter2Key.Equals(identifier))
            {
                // Each chapter branch calls BuyChapter for the bought chapter first, then
                // UnlockChapter.
                GameManager.Instance.playerData.BuyChapter(2);
                GameManager.Instance.playerData.UnlockChapter(2);
            }
            else if (UnlockChapter3Key.Equals(identifier))
            {
                // A later chapter also unlocks every earlier paid chapter but records a purchase
                // only for itself: chapter 3 calls BuyChapter(3), then UnlockChapter(2) and
                // UnlockChapter(3).
                GameManager.Instance.playerData.BuyChapter(3);
                GameManager.Instance.playerData.UnlockChapter(2);
                GameManager.Instance.playerData.UnlockChapter(3);
            }
            else if (UnlockChapter4Key.Equals(identifier))
            {
                // Example: restoring the chapter 4 key calls BuyChapter(4) once, then unlocks
                // chapters 2, 3 and 4 in ascending order.
                GameManager.Instance.playerData.BuyChapter(4);
                GameManager.Instance.playerData.UnlockChapter(2);
                GameManager.Instance.playerData.UnlockChapter(3);
                GameManager.Instance.playerData.UnlockChapter(4);
            }
            else if (Character30001Key.Equals(identifier))
            {
                // Each plain avatar branch calls BuyAvatar with the coat id that
                // PurchaseKeyByCoatId maps to the same field, so the two methods are inverses for
                // these ids.
                GameManager.Instance.playerData.BuyAvatar(30001);
            }
            else if (Character30002Key.Equals(identifier))
            {
                GameManager.Instance.playerData.BuyAvatar(30002);
            }
            else if (Character30003Key.Equals(identifier))
            {
                GameManager.Instance.playerData.BuyAvatar(30003);
            }
            else if (Character30004Key.Equals(identifier))
            {
                GameManager.Instance.playerData.BuyAvatar(30004);
            }
            else if (Character30005Key.Equals(identifier))
            {
                GameManager.Instance.playerData.BuyAvatar(30005);
            }
            else if (Character30006Key.Equals(identifier))
            {
                GameManager.Instance.playerData.BuyAvatar(30006);
            }
            else if (Character30007Key.Equals(identifier))
            {
                GameManager.Instance.playerData.BuyAvatar(30007);
            }
            else if (Character30008Key.Equals(identifier))
            {
                GameManager.Instance.playerData.BuyAvatar(30008);
            }
            else if (Character30010Key.Equals(identifier))
            {
                GameManager.Instance.playerData.BuyAvatar(30010);
            }
            else if (Character30011Key.Equals(identifier))
            {
                GameManager.Instance.playerData.BuyAvatar(30011);
            }
            else if (Character30012Key.Equals(identifier))
            {
                GameManager.Instance.playerData.BuyAvatar(30012);
            }
            else if (Character30013Key.Equals(identifier))
            {
                GameManager.Instance.playerData.BuyAvatar(30013);
            }
            else if (Character30014Key.Equals(identifier))
            {
                GameManager.Instance.playerData.BuyAvatar(30014);
            }
            else if (Character30015Key.Equals(identifier))
            {
                GameManager.Instance.playerData.BuyAvatar(30015);
            }
            else if (Character30016Key.Equals(identifier))
            {
                GameManager.Instance.playerData.BuyAvatar(30016);
            }
            else if (Character30001RmAdsReliveKey.Equals(identifier))
            {
                // Each bundle branch grants the avatar first and then the ads-removal reward, so
                // one restore gives the player both.
                GameManager.Instance.playerData.BuyAvatar(30001);
                GameManager.Instance.playerData.BuyAdsRemoveAndLiveUnlimit();
            }
            else if (Character30002RmAdsReliveKey.Equals(identifier))
            {
                GameManager.Instance.playerData.BuyAvatar(30002);
                GameManager.Instance.playerData.BuyAdsRemoveAndLiveUnlimit();
            }
            else if (Character30003RmAdsReliveKey.Equals(identifier))
            {
                GameManager.Instance.playerData.BuyAvatar(30003);
                GameManager.Instance.playerData.BuyAdsRemoveAndLiveUnlimit();
            }
            else if (Character30004RmAdsReliveKey.Equals(identifier))
            {
                GameManager.Instance.playerData.BuyAvatar(30004);
                GameManager.Instance.playerData.BuyAdsRemoveAndLiveUnlimit();
            }
            else if (Character30005RmAdsReliveKey.Equals(identifier))
            {
                GameManager.Instance.playerData.BuyAvatar(30005);
                GameManager.Instance.playerData.BuyAdsRemoveAndLiveUnlimit();
            }
            else if (Character30006RmAdsReliveKey.Equals(identifier))
            {
                GameManager.Instance.playerData.BuyAvatar(30006);
                GameManager.Instance.playerData.BuyAdsRemoveAndLiveUnlimit();
            }
            else if (Character30007RmAdsReliveKey.Equals(identifier))
            {
                GameManager.Instance.playerData.BuyAvatar(30007);
                GameManager.Instance.playerData.BuyAdsRemoveAndLiveUnlimit();
            }
            else if (Character30008RmAdsReliveKey.Equals(identifier))
            {
                GameManager.Instance.playerData.BuyAvatar(30008);
                GameManager.Instance.playerData.BuyAdsRemoveAndLiveUnlimit();
            }
            else if (Character30010RmAdsReliveKey.Equals(identifier))
            {
                GameManager.Instance.playerData.BuyAvatar(30010);
                GameManager.Instance.playerData.BuyAdsRemoveAndLiveUnlimit();
            }
            else if (Character30011RmAdsReliveKey.Equals(identifier))
            {
                GameManager.Instance.playerData.BuyAvatar(30011);
                GameManager.Instance.playerData.BuyAdsRemoveAndLiveUnlimit();
            }
            else if (Character30012RmAdsReliveKey.Equals(identifier))
            {
                GameManager.Instance.playerData.BuyAvatar(30012);
                GameManager.Instance.playerData.BuyAdsRemoveAndLiveUnlimit();
            }
            else if (Character30013RmAdsReliveKey.Equals(identifier))
            {
                GameManager.Instance.playerData.BuyAvatar(30013);
                GameManager.Instance.playerData.BuyAdsRemoveAndLiveUnlimit();
            }
            else if (Character30014RmAdsReliveKey.Equals(identifier))
            {
                GameManager.Instance.playerData.BuyAvatar(30014);
                GameManager.Instance.playerData.BuyAdsRemoveAndLiveUnlimit();
            }
            else if (Character30015RmAdsReliveKey.Equals(identifier))
            {
                GameManager.Instance.playerData.BuyAvatar(30015);
                GameManager.Instance.playerData.BuyAdsRemoveAndLiveUnlimit();
            }
            else if (Character30016RmAdsReliveKey.Equals(identifier))
            {
                GameManager.Instance.playerData.BuyAvatar(30016);
                GameManager.Instance.playerData.BuyAdsRemoveAndLiveUnlimit();
            }

            // Every non-empty identifier reaches this line, including one that matched no branch.
            // True means the input was not null or empty, not that a reward was applied.
            return true;
        }

        /// <summary>
        /// Returns the avatar purchase key for a coat id. Any id without a case, such as 30009 or
        /// 30017, returns null, so callers must handle null before starting a purchase.
        /// </summary>
        public static string PurchaseKeyByCoatId(int coatId)
        {
            switch (coatId)
            {
                case 30001:
                    return Character30001Key;
                case 30002:
                    return Character30002Key;
                case 30003:
                    return Character30003Key;
                case 30004:
                    return Character30004Key;
                case 30005:
                    return Character30005Key;
                case 30006:
                    return Character30006Key;
                case 30007:
                    return Character30007Key;
                case 30008:
                    return Character30008Key;
                case 30010:
                    return Character30010Key;
                case 30011:
                    return Character30011Key;
                case 30012:
                    return Character30012Key;
                case 30013:
                    return Character30013Key;
                case 30014:
                    return Character30014Key;
                case 30015:
                    return Character30015Key;
                case 30016:
                    return Character30016Key;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Returns the key whose restore runs the first branch of RestorePurchasedItem, the
        /// ads-removal grant.
        /// </summary>
        public static string RemoveAdsPurchaseKey()
        {
            return RmAdsReliveKey;
        }

        /// <summary>
        /// Returns the energy key. This is the only way this class exposes it.
        /// </summary>
        public static string EnergyRecoverPurchaseKey()
        {
            return EnergyRecoverKey;
        }

        /// <summary>
        /// Maps chapter numbers 2 to 4 to their unlock keys. Chapter 1, chapter 5 or any other
        /// number returns null.
        /// </summary>
        public static string PurchaseKeyByChapterId(int chapterId)
        {
            switch (chapterId)
            {
                case 2:
                    return UnlockChapter2Key;
                case 3:
                    return UnlockChapter3Key;
                case 4:
                    return UnlockChapter4Key;
                default:
                    return null;
            }
        }
    }
}
