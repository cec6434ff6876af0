/*
 * The saved player profile: energy, best stars per level, chapters, coats, stories, purchases,
 * revive count and sound settings. Each value lives in PlayerPrefs under its V1 key in Const and is
 * saved as soon as it changes, so nothing is cached here; the V0 keys are never read. Only the coat
 * just unlocked by stars and the deaths left before an interstitial are kept for the session alone.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

// 玩家存档
namespace DorviNex
{
	public class PlayerData
	{
		/// <summary>
		/// Coat unlocked by the last LevelClear, or -1 when there is none to announce.
		/// </summary>
		private int _newCharacterId = -1;
		/// <summary>
		/// Game overs left before an interstitial may show; a new session starts at
		/// Const.AdDeathCondition.
		/// </summary>
		private int _deathBeforeAd = Const.AdDeathCondition;

		// 体力
		public int totalEnergy { get { return Const.EnergyLimit; } }

		/// <summary>
		/// Whole energy units. One unit comes back every Const.EnergyRecoverSpan seconds after the
		/// saved time, up to Const.EnergyLimit; a fresh profile is full. Setting clamps to
		/// 0..EnergyLimit and keeps the seconds already run towards the next unit, so spending one
		/// does not restart the countdown.
		/// </summary>
		public int energy
		{
			get
			{
				long partSec;
				return EnergyAt((long)CommonFunc.GetSystemTimeSec(), out partSec);
			}
			set
			{
				long now = (long)CommonFunc.GetSystemTimeSec();
				long partSec;
				EnergyAt(now, out partSec);
				PlayerPrefs.SetInt(Const.PrefsKey_EnergyModifiedValue, Mathf.Clamp(value, 0, Const.EnergyLimit));
				PlayerPrefs.SetString(Const.PrefsKey_EnergyModifiedTime, (now - partSec).ToString());
				PlayerPrefs.Save();
			}
		}

		public int intEnergy { get { return energy; } }

		public bool hasEnergy { get { return energy > 0; } }

		/// <summary>
		/// Seconds until the next unit comes back; 0 when full.
		/// </summary>
		public float energyRecLeftSec
		{
			get
			{
				long partSec;
				int value = EnergyAt((long)CommonFunc.GetSystemTimeSec(), out partSec);
				return value >= Const.EnergyLimit ? 0f : (float)(Const.EnergyRecoverSpan - partSec);
			}
		}

		/// <summary>
		/// Seconds until energy is full; 0 when full.
		/// </summary>
		public float energyTotalRecSec
		{
			get
			{
				long partSec;
				int value = EnergyAt((long)CommonFunc.GetSystemTimeSec(), out partSec);
				return (float)((Const.EnergyLimit - value) * Const.EnergyRecoverSpan - partSec);
			}
		}

		/// <summary>
		/// Energy at the given time from the saved value and time of the last change; partSec gets
		/// the seconds run towards the next unit (0 when full). A clock set back recovers nothing.
		/// </summary>
		private int EnergyAt(long now, out long partSec)
		{
			int saved = PlayerPrefs.GetInt(Const.PrefsKey_EnergyModifiedValue, Const.EnergyLimit);
			long savedTime = long.Parse(PlayerPrefs.GetString(Const.PrefsKey_EnergyModifiedTime, "0"));
			long span = (long)Const.EnergyRecoverSpan;
			long passed = Math.Max(0L, now - savedTime);
			partSec = 0;
			if (saved + passed / span >= Const.EnergyLimit)
			{
				return Const.EnergyLimit;
			}
			partSec = passed % span;
			return (int)(saved + passed / span);
		}

		// 星星
		/// <summary>
		/// Keeps the best stars the level has got. When the new total makes the next StarOrMoney
		/// coat owned, that coat becomes the new character and the shop's new-cloth flag is set.
		/// </summary>
		public void LevelClear(int levelIndex, int star)
		{
			CoatData nextCoat = CharacterManager.Instance.NextStarOrMoneyCharacter();
			bool ownedBefore = nextCoat == null || nextCoat.own;

			List<int> stars = LoadIntList(Const.PrefsKey_LevelStarData);
			while (stars.Count <= levelIndex)
			{
				stars.Add(0);
			}
			if (star > stars[levelIndex])
			{
				stars[levelIndex] = star;
				SaveIntList(Const.PrefsKey_LevelStarData, stars);
			}

			if (!ownedBefore && nextCoat.own)
			{
				_newCharacterId = nextCoat.cid;
				SaveInt(Const.PrefsKey_NewClothFlag, 1);
			}
		}

		/// <summary>
		/// 0 for a level never passed, or an index outside the saved list such as -1.
		/// </summary>
		public int StarByLevel(int levelIndex)
		{
			List<int> stars = LoadIntList(Const.PrefsKey_LevelStarData);
			return (levelIndex >= 0 && levelIndex < stars.Count) ? stars[levelIndex] : 0;
		}

		public int AllStar()
		{
			int total = 0;
			foreach (int star in LoadIntList(Const.PrefsKey_LevelStarData))
			{
				total += star;
			}
			return total;
		}

		/// <summary>
		/// A clear always gives at least one star, so a level with stars is a passed level.
		/// </summary>
		public bool HasLevelPassed(int levelIndex)
		{
			return StarByLevel(levelIndex) > 0;
		}

		public int PassedLevelQty()
		{
			int qty = 0;
			foreach (int star in LoadIntList(Const.PrefsKey_LevelStarData))
			{
				if (star > 0)
				{
					qty++;
				}
			}
			return qty;
		}

		public bool HasNewCharacterUnlock()
		{
			return _newCharacterId >= 0;
		}

		public int newCharacterId { get { return _newCharacterId; } }

		public void ClearNewCharacter()
		{
			_newCharacterId = -1;
		}

		public bool GetNewClothFlag()
		{
			return PlayerPrefs.GetInt(Const.PrefsKey_NewClothFlag, 0) == 1;
		}

		public void ClearNewClothFlag()
		{
			SaveInt(Const.PrefsKey_NewClothFlag, 0);
		}

		// 章节
		/// <summary>
		/// Chapter 1 is always open; any other chapter once unlocked or bought.
		/// </summary>
		public bool HasChapterUnlocked(int chapterId)
		{
			return chapterId == 1
				|| LoadIntList(Const.PrefsKey_UnlockChapter).Contains(chapterId)
				|| LoadIntList(Const.PrefsKey_BoughtChapter).Contains(chapterId);
		}

		public void UnlockChapter(int chapterId)
		{
			AddToIntList(Const.PrefsKey_UnlockChapter, chapterId);
		}

		public void BuyChapter(int chapterId)
		{
			AddToIntList(Const.PrefsKey_BoughtChapter, chapterId);
		}

		/// <summary>
		/// Only the highest congratulated chapter is saved; every chapter up to it counts as
		/// congratulated.
		/// </summary>
		public void CongratulateChapter(int chapterId)
		{
			SaveInt(Const.PrefsKey_CongratulationChapterId, Math.Max(chapterId, PlayerPrefs.GetInt(Const.PrefsKey_CongratulationChapterId, 0)));
		}

		public bool HasChapterCongratulated(int chapterId)
		{
			return chapterId <= PlayerPrefs.GetInt(Const.PrefsKey_CongratulationChapterId, 0);
		}

		/// <summary>
		/// Only the highest level index walked to on the map is saved; -1 before any walk.
		/// </summary>
		public void LevelWalkAnimationPlayed(int levelIndex)
		{
			SaveInt(Const.PrefsKey_LevelIndexWalkInMap, Math.Max(levelIndex, PlayerPrefs.GetInt(Const.PrefsKey_LevelIndexWalkInMap, -1)));
		}

		public bool HasLevelWalkAnimationPlayed(int levelIndex)
		{
			return levelIndex <= PlayerPrefs.GetInt(Const.PrefsKey_LevelIndexWalkInMap, -1);
		}

		// 服装
		/// <summary>
		/// The coat worn; a fresh profile wears the default coat, Const.ItemId_Coat.
		/// </summary>
		public int characterId
		{
			get { return PlayerPrefs.GetInt(Const.PrefsKey_CharacterId, Const.ItemId_Coat); }
			set { SaveInt(Const.PrefsKey_CharacterId, value); }
		}

		public void BuyAvatar(int characterId)
		{
			AddToIntList(Const.PrefsKey_BoughtAvatar, characterId);
		}

		public void SnsGainAvatar(int characterId)
		{
			AddToIntList(Const.PrefsKey_SnsGainAvatar, characterId);
		}

		public bool HasAvatarBought(int characterId)
		{
			return LoadIntList(Const.PrefsKey_BoughtAvatar).Contains(characterId);
		}

		public bool HasAvatarSnsGained(int characterId)
		{
			return LoadIntList(Const.PrefsKey_SnsGainAvatar).Contains(characterId);
		}

		// 剧情
		/// <summary>
		/// The story of chapters 1 to 4 before the chapter's first level while it is unseen, else 0.
		/// </summary>
		public int MovieIdBeforeGame(int levelIndex)
		{
			int[] movieIds = { Const.MovieIdBeforeChapter1, Const.MovieIdBeforeChapter2, Const.MovieIdBeforeChapter3, Const.MovieIdBeforeChapter4 };
			int chapterId;
			int levelInChapter;
			if (!GameManager.Instance.TryChapterIdByLevelIndex(levelIndex, out chapterId, out levelInChapter)
			    || levelInChapter != 1 || chapterId > movieIds.Length)
			{
				return 0;
			}
			int movieId = movieIds[chapterId - 1];
			return IsMoviePlayedBefore(movieId) ? 0 : movieId;
		}

		/// <summary>
		/// The closing story after the last level while it is unseen, else 0.
		/// </summary>
		public int MovieIdAfterGame(int levelIndex)
		{
			if (!GameManager.Instance.IsLastLevel(levelIndex) || IsMoviePlayedBefore(Const.MovieIdAfterChapter4))
			{
				return 0;
			}
			return Const.MovieIdAfterChapter4;
		}

		/// <summary>
		/// Stories play in id order, so only the highest id seen is saved.
		/// </summary>
		public void MoviePlayEnd(int movieId)
		{
			SaveInt(Const.PrefsKey_LastMovie, Math.Max(movieId, PlayerPrefs.GetInt(Const.PrefsKey_LastMovie, 0)));
		}

		public bool IsMoviePlayedBefore(int movieId)
		{
			return movieId <= PlayerPrefs.GetInt(Const.PrefsKey_LastMovie, 0);
		}

		// 购买与复活
		/// <summary>
		/// One purchase removes ads and makes lives unlimited, so all three read the same flag.
		/// </summary>
		public bool isPurchased { get { return PlayerPrefs.GetInt(Const.PrefsKey_IsPurchased, 0) == 1; } }
		public bool isAdsRemoved { get { return isPurchased; } }
		public bool isLiveUnlimit { get { return isPurchased; } }

		public void BuyAdsRemoveAndLiveUnlimit()
		{
			SaveInt(Const.PrefsKey_IsPurchased, 1);
		}

		/// <summary>
		/// Revives over the whole life of the profile.
		/// </summary>
		public int reviveTime { get { return PlayerPrefs.GetInt(Const.PrefsKey_ReviveTime, 0); } }

		public void Revive()
		{
			SaveInt(Const.PrefsKey_ReviveTime, reviveTime + 1);
		}

		public void ReduceDeathBeforeAdZero()
		{
			if (_deathBeforeAd > 0)
			{
				_deathBeforeAd--;
			}
		}

		public bool IsDeathBeforeAdZero()
		{
			return _deathBeforeAd <= 0;
		}

		public void ResetDeathBeforeAd()
		{
			_deathBeforeAd = Const.AdDeathCondition;
		}

		// 设置
		public bool isSoundEnable
		{
			get { return PlayerPrefs.GetInt(Const.PrefsKey_IsSoundEnable, 1) == 1; }
			set { SaveInt(Const.PrefsKey_IsSoundEnable, value ? 1 : 0); }
		}

		public bool isMusicEnable
		{
			get { return PlayerPrefs.GetInt(Const.PrefsKey_IsMusicEnable, 1) == 1; }
			set { SaveInt(Const.PrefsKey_IsMusicEnable, value ? 1 : 0); }
		}

		// 存取
		private static void SaveInt(string key, int value)
		{
			PlayerPrefs.SetInt(key, value);
			PlayerPrefs.Save();
		}

		/// <summary>
		/// Lists are saved as comma-separated numbers, e.g. "3,2,3"; a missing key is an empty list.
		/// </summary>
		private static List<int> LoadIntList(string key)
		{
			List<int> list = new List<int>();
			foreach (string item in PlayerPrefs.GetString(key, string.Empty).Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
			{
				list.Add(int.Parse(item));
			}
			return list;
		}

		private static void SaveIntList(string key, List<int> list)
		{
			PlayerPrefs.SetString(key, string.Join(",", list));
			PlayerPrefs.Save();
		}

		private static void AddToIntList(string key, int value)
		{
			List<int> list = LoadIntList(key);
			if (!list.Contains(value))
			{
				list.Add(value);
				SaveIntList(key, list);
			}
		}
	}
}
