/*
 * LevelData keeps the mutable state of one play of a level. `Create` builds it from the level
 * config, the player data and the current coat, then fills lives to full. During play,
 * `StartTimer`/`PauseTimer` gate how `TimerUp` adds to `clearTime`, `ReduceLife` spends lives, and
 * `RecordPassedPos` stores alive and dead paths. Items are collected into an unsaved set that
 * `SetCheckPoint` commits, and `CalculateScore` rates the run from saved items and clear time.
 * Values are held in the anti-cheat library's obscured types and convert to plain values through
 * the properties.
 */
using UnityEngine;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using FensaTra;

namespace DorviNex
{
    public class LevelData
    {
        private ObscuredInt _chapter;
        public int chapter { get { return _chapter; } private set { _chapter = value; } }

        /// <summary>
        /// levelInChapter starts at -1 and stays -1 when Create cannot map the level index to a
        /// chapter.
        /// </summary>
        private ObscuredInt _levelInChapter = -1;
        public int levelInChapter { get { return _levelInChapter; } private set { _levelInChapter = value; } }

        private ObscuredString _name;
        public string name { get { return _name; } private set { _name = value; } }

        private ObscuredFloat _clearTime;
        public float clearTime { get { return _clearTime; } set { _clearTime = value; } }

        private ObscuredFloat _advisedClearTime;
        public float advisedClearTime { get { return _advisedClearTime; } private set { _advisedClearTime = value; } }

        private ObscuredInt _curLife;
        /// <summary>
        /// The setter caps the stored value at `Const.UnlimitHeart`; nothing above it is kept.
        /// </summary>
        public int curLife { get { return _curLife; } private set { _curLife = Mathf.Min(Const.UnlimitHeart, value); } }

        private ObscuredInt _totalLife = 0;
        /// <summary>
        /// While the player has unlimited lives, the getter reports `UnlimitHeart` whatever value
        /// is stored.
        /// </summary>
        public int totalLife { get { return Singleton<GameManager>.Instance.playerData.isLiveUnlimit ? Const.UnlimitHeart : (int)_totalLife; } private set { _totalLife = Mathf.Min(Const.UnlimitHeart, value); } }

        private ObscuredInt _starOnStart;
        public int starOnStart { get { return _starOnStart; } private set { _starOnStart = value; } }


        private ObscuredInt _nextCoatStar;
        public int nextCoatStarOnStart { get { return _nextCoatStar; } private set { _nextCoatStar = value; } }

        private CoatData _nextCoatData;
        public CoatData nextCoatData { get { return _nextCoatData; } private set { _nextCoatData = value; } }

        private ObscuredBool _popRate;
        public bool popRate { get { return _popRate; } private set { _popRate = value; } }

        /// <summary>
        /// Items picked up since the last checkpoint sit in `_unsavedItemIds` until `SetCheckPoint`
        /// copies them into `_savedItemIds`. `collectionNum` and the score count only the saved
        /// set. Both are keyed by id, so collecting the same id twice counts once.
        /// </summary>
        private Dictionary<string, bool> _unsavedItemIds = new Dictionary<string, bool>();
        private Dictionary<string, bool> _savedItemIds = new Dictionary<string, bool>();
        public Dictionary<string, bool> itemIds { get { return _savedItemIds; } }

        private ObscuredInt _advisedCollectionNum;
        public int advisedCollectionNum { get { return _advisedCollectionNum; } private set { _advisedCollectionNum = value; } }

        public int collectionNum { get { return _savedItemIds.Count; } }
        public int unSavedCollectionNum { get { return _unsavedItemIds.Count; } }

        private ObscuredString _checkPoint;
        /// <summary>
        /// Setting the checkpoint also snapshots the current clearTime, which `SetCheckPoint` then
        /// returns.
        /// </summary>
        public string checkPoint { get { return _checkPoint; } private set { _checkPoint = value; _checkPointTime = _clearTime; } }

        private ObscuredFloat _checkPointTime;
        public float checkPointTime { get { return _checkPointTime; } }
        public bool checkPointExist { get { return string.IsNullOrEmpty(checkPoint) == false; } }

        private ObscuredBool _isFirstInChapter;
        public bool isFirstInChapter { get { return _isFirstInChapter; } private set { _isFirstInChapter = value; } }

        private ObscuredBool _isLastInChapter;
        public bool isLastInChapter { get { return _isLastInChapter; } private set { _isLastInChapter = value; } }

        private ObscuredBool _hasPassedBefore;
        public bool hasPassedBefore { get { return _hasPassedBefore; } private set { _hasPassedBefore = value; } }

        private ObscuredBool _autoRevive;
        public bool autoRevive { get { return _autoRevive; } private set { _autoRevive = value; } }

        private ObscuredBool _disableUserAct;
        public bool disableUserAct { get { return _disableUserAct; } private set { _disableUserAct = value; } }

        public List<WayPointData> passedPath { get; private set; }

        public List<WayPointData> deadPath { get; private set; }

        /// <summary>
        /// The timer starts paused; clearTime grows only after StartTimer.
        /// </summary>
        private bool _timerPaused = true;

        private int _reviveTime = 0;
        public int reviveTime { get { return _reviveTime; } }

        /// <summary>
        /// System time at the first dead-path point; it is the zero for dead-path timestamps.
        /// </summary>
        private double _deathTime = 0;

        public void Revive()
        {
            ++_reviveTime;
        }

        /// <summary>
        /// totalLife is the config life plus the coat's extra life. For example, 3 + 1 = 4, and
        /// RecoverAllLife at the end sets curLife to 4. The coat returned for the player's
        /// character is dereferenced, so it must exist.
        /// </summary>
        public static LevelData Create(string levelName, int levelIndex, LevelConfig config, PlayerData playerData)
        {
            var levelData = new LevelData();
            var coatData = Singleton<CharacterManager>.Instance.CoatDataByCharacterId(playerData.characterId, false);
            var nextCoatData = Singleton<CharacterManager>.Instance.NextStarOrMoneyCharacter();

            levelData.totalLife = config.life + coatData.additionLife;

            levelData.advisedClearTime = config.starTime;

            levelData.advisedCollectionNum = config.starCollection;

            levelData.name = levelName;

            int chapterId;
            int levelInChapter;

            if (Singleton<GameManager>.Instance.TryChapterIdByLevelIndex(levelIndex, out chapterId, out levelInChapter))
            {
                levelData.chapter = chapterId;
                levelData.levelInChapter = levelInChapter;

                var levelAmountInChapter = Singleton<GameManager>.Instance.LevelAmountInChapter(chapterId);

                levelData.isFirstInChapter = (levelInChapter == 1);

                levelData.isLastInChapter = (levelInChapter == levelAmountInChapter);
            }

            levelData.hasPassedBefore = (playerData.StarByLevel(levelIndex) > 0);

            // popRate is forced off once the level has already earned a star.
            levelData.popRate = levelData.hasPassedBefore ? false : config.popRate;

            levelData.starOnStart = playerData.AllStar();

            // With no next star coat, 999 stands in as its star target.
            levelData.nextCoatStarOnStart = nextCoatData != null ? nextCoatData.star : 999;

            levelData.nextCoatData = nextCoatData;

            levelData.passedPath = new List<WayPointData>();

            levelData.deadPath = new List<WayPointData>();

            levelData.autoRevive = config.autoRevive;

            levelData.disableUserAct = config.disableUserAct;

            // 每关开始之后，体力满满
            levelData.RecoverAllLife();

            return levelData;
        }

        public void StartTimer()
        {
            _timerPaused = false;
        }

        public void PauseTimer()
        {
            _timerPaused = true;
        }

        public void TimerUp(float deltaTime)
        {
            if (_timerPaused == false)
            {
                clearTime += deltaTime;
            }
        }

        /// <summary>
        /// Lives are not spent while curLife equals UnlimitHeart. No lower bound is applied, so a
        /// large count can take curLife below zero.
        /// </summary>
        public void ReduceLife(int count = 1)
        {
            if (curLife < Const.UnlimitHeart)
            {
                curLife -= count;
            }
        }

        public void RecoverAllLife()
        {
            curLife = totalLife;
        }

        public void CollectionItem(string uniqueId)
        {
            _unsavedItemIds[uniqueId] = true;
        }

        public void ClearUnSavedItem()
        {
            _unsavedItemIds.Clear();
        }

        /// <summary>
        /// Alive points go to passedPath and dead points to deadPath; the first dead point sets
        /// `_deathTime`. Before any death `_deathTime` is 0, so alive timestamps are plain system
        /// seconds. durTime is the gap since the previous point in the same path. A point is kept
        /// only if it is the first or lies more than 0.5 units from the last one; for example,
        /// (0,0,0) followed by (0,0,0.4) is dropped.
        /// </summary>
        public void RecordPassedPos(Vector3 pos, Quaternion rotate, bool isTransmission = false, bool isAlive = true)
        {
            if (isAlive == false && deadPath.Count == 0)
            {
                _deathTime = CommonFunc.GetSystemTimeSec();
            }
            var path = isAlive ? passedPath : deadPath;

            var last = path.Count > 0 ? path[path.Count - 1] : null;

            var time = CommonFunc.GetSystemTimeSec() - _deathTime;
            var durTime = (float)(last == null ? 0 : time - last.time);

            var newPoint = new WayPointData(pos, rotate, isTransmission, isAlive, time, durTime);

            if (last != newPoint)
            {
                // 上一个位置点为空或者和当前点距离足够远时才保存
                if (last == null || Vector3.Distance(last.position, newPoint.position) > 0.5f)
                    path.Add(newPoint);
            }
        }

        /// <summary>
        /// Removes and returns the newest dead point, so repeated calls walk the dead path
        /// backwards. It throws on an empty deadPath.
        /// </summary>
        public WayPointData PopDeadPath()
        {
            var data = deadPath[deadPath.Count - 1];
            deadPath.RemoveAt(deadPath.Count - 1);
            return data;
        }

        public void ClearPassedPath()
        {
            passedPath.Clear();
            deadPath.Clear();
        }

        /// <summary>
        /// A null or empty name clears the checkpoint and discards unsaved items without saving
        /// them. In both cases both paths are cleared. The return value is the clearTime captured
        /// when checkPoint was assigned.
        /// </summary>
        public float SetCheckPoint(string name)
        {
            checkPoint = name;

            if (string.IsNullOrEmpty(name) == false)
            {
                foreach (var pair in _unsavedItemIds)
                {
                    _savedItemIds[pair.Key] = pair.Value;
                }
            }
            ClearUnSavedItem();
            ClearPassedPath();

            return checkPointTime;
        }

        /// <summary>
        /// Score is 1 plus one per met condition, giving a range of 1 to 3. For example, 5 of 5
        /// advised items in 40 s against an advised 30 s gives 2.
        /// </summary>
        public ObscuredInt CalculateScore()
        {
            int score = 1;

            if (Condition2Success())
            {
                score += 1;
            }

            if (Condition3Success())
            {
                score += 1;
            }

            return score;
        }

        public bool Condition2Success()
        {
            return collectionNum >= advisedCollectionNum;
        }

        public bool Condition3Success()
        {
            // Equal times count as a success.
            return clearTime <= advisedClearTime;
        }
    }
}
