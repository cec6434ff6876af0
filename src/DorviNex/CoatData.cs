/*
 * Each CoatData instance describes one serialized character coat: its localization keys, lock
 * rule, star cost, gameplay bonuses and the prefabs, materials and icon used to show it. `own`
 * decides ownership from the player data held by GameManager, and `GetAbilityDesc` turns the bonus
 * fields into one localized text line.
 */
using UnityEngine;
using System.Collections.Generic;
using FensaTra;

namespace DorviNex
{
    [System.Serializable]
    public class CoatData
    {
        [SerializeField]
        private int _cid;
        public int cid { get { return _cid; } }

        [SerializeField]
        private string _nameKey;
        public string nameKey { get { return _nameKey; } }

        [SerializeField]
        private string _shareDescKey;
        public string shareDescKey { get { return _shareDescKey; } }

        /// <summary>
        /// New instances start available; values saved in the serialized data replace this default.
        /// </summary>
        [SerializeField]
        private bool _available = true;
        public bool available { get { return _available; } }
        [SerializeField]
        private CharacterLockType _lockType;
        /// <summary>
        /// lockType is the only property with a setter, so it alone can be changed at runtime;
        /// every other value comes from the serialized data.
        /// </summary>
        public CharacterLockType lockType
        {
            get
            {
                return _lockType;
            }
            set
            {
                _lockType = value;
            }
        }
        [SerializeField]
        private string _priceKey;
        public string priceKey { get { return _priceKey; } }

        /// <summary>
        /// The checks run in order: bought, then gained through SNS, then the star unlock. The star
        /// unlock applies only to StarOrMoney coats with `_star` of 0 or more. For example, `_star`
        /// 30 with AllStar 32 is owned, and AllStar 29 is not. A negative `_star` never unlocks
        /// through stars.
        /// </summary>
        public bool own
        {
            get
            {
                if (Singleton<GameManager>.Instance.playerData.HasAvatarBought(_cid))
                    return true;

                if (Singleton<GameManager>.Instance.playerData.HasAvatarSnsGained(_cid))
                    return true;

                if (_lockType == CharacterLockType.StarOrMoney && _star >= 0)
                {
                    var allStar = Singleton<GameManager>.Instance.playerData.AllStar();
                    if (_star <= allStar)
                        return true;
                }
                return false;
            }
        }

        [SerializeField]
        private int _star;
        public int star
        {
            get
            {
                return _star;
            }
        }

        [SerializeField]
        private int _additionLife;
        public int additionLife { get { return _additionLife; } }

        [SerializeField]
        private float _additionSpeed;
        public float additionSpeed { get { return _additionSpeed; } }

        [SerializeField]
        private bool _brokenBarrier;
        public bool brokenBarrier { get { return _brokenBarrier; } }

        [SerializeField]
        private bool _bulletTime;
        public bool bulletTime { get { return _bulletTime; } }

        [SerializeField]
        private GameObject _prefab;
        public GameObject prefab { get { return _prefab; } }

        [SerializeField]
        private GameObject _facePrefab;
        public GameObject facePrefab { get { return _facePrefab; } }

        [SerializeField]
        private Transform _display;
        public Transform display { get { return _display; } }

        [SerializeField]
        private SkinnedMeshRenderer _render;
        public SkinnedMeshRenderer render { get { return _render; } }

        [SerializeField]
        private Material _availableMaterial;
        public Material availableMaterial { get { return _availableMaterial; } }
        [SerializeField]
        private Material _unavailableMaterial;
        public Material unavailableMaterial { get { return _unavailableMaterial; } }

        [SerializeField]
        private Sprite _icon;
        public Sprite icon { get { return _icon; } }

        [SerializeField]
        private RuntimeAnimatorController _shopAnimator;
        public RuntimeAnimatorController shopAnimator { get { return _shopAnimator; } }

        /// <summary>
        /// Collects one translated phrase per active bonus in a fixed order (life, speed, barrier,
        /// bullet time) and joins them with `separator`. The result is an empty string when no
        /// bonus applies.
        /// </summary>
        public string GetAbilityDesc(string separator = ",", bool withAdditionLife=true)
        {
            var abilities = new List<string>();
            // Extra life is listed only when positive and withAdditionLife is true.
            if (_additionLife > 0 && withAdditionLife == true)
            {
                abilities.Add(HESingleton<Localizatron>.Instance.Translate("game_character_desc_life", "num", _additionLife.ToString()));
            }

            // The sign of `_additionSpeed` picks between the speed-up and speed-down phrases;
            // exactly 0 adds no phrase.
            if (_additionSpeed > 0)
            {
                abilities.Add(HESingleton<Localizatron>.Instance.Translate("game_character_desc_speedup"));
            }
            else if (_additionSpeed < 0)
            {
                abilities.Add(HESingleton<Localizatron>.Instance.Translate("game_character_desc_speeddown"));
            }

            if (_brokenBarrier)
            {
                abilities.Add(HESingleton<Localizatron>.Instance.Translate("game_character_desc_brokenbarrier"));
            }

            if (_bulletTime)
            {
                abilities.Add(HESingleton<Localizatron>.Instance.Translate("game_character_desc_bulletTime"));
            }

            // For example, `_additionLife` 2 plus `_brokenBarrier` with the default separator
            // gives "<life phrase>,<barrier phrase>".
            return string.Join(separator, abilities.ToArray());
        }
    }
}
